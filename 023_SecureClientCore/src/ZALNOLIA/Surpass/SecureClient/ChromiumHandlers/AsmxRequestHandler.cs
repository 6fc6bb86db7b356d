/*
 * Answers SOAP requests posted by the page to an ASMX endpoint, entirely inside the browser's
 * resource handler. CEF calls ProcessRequestAsync, which starts ProcessRequestInBackground on a
 * thread-pool task and tells CEF to wait for the callback. That task reads the POST body,
 * deserializes it into an Envelope and passes its Body to ProcessRequestBody. ProcessRequestBody
 * picks the operation from the body's first non-null member, calls the matching method on
 * ICommunications and wraps the text as an ASMX response. A handler from
 * ProcessResultHandlerFactory turns the ProcessResult into the response stream, sent with an XML
 * MIME type and the status code set earlier.
 */
using ZALNOLIA.Surpass.SecureClient.ChromiumHandlers.Results;
using CefSharp;
using MimeTypes;
using SecureClient.Common;
using SecureClientCore;
using SecureClientCore.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using static SecureClientCore.ICommunications;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers
{
    public class AsmxRequestHandler : ChromeResourceHandler
    {
        /// <summary>
        /// Static, so every instance shares one value: each constructor call replaces it for all
        /// handlers, and the most recently passed ICommunications serves every request. The new
        /// modifier hides the base class member of the same name.
        /// </summary>
        private new static ICommunications Communications;
        public AsmxRequestHandler(ICommunications communications)
        {
            Communications = communications;
        }

        /// <summary>
        /// The task is not awaited. Returning ContinueAsync makes CEF hold the request until
        /// callback.Continue is called from the background work.
        /// </summary>
        public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
        {
            ProcessRequestInBackground(request, callback);

            return CefReturnValue.ContinueAsync;
        }

        public Task ProcessRequestInBackground(IRequest request, ICallback callback)
        {
            return Task.Run(() =>
            {
                string requestBody = "";

                // Disposing the callback when the task ends means Continue must be called inside
                // this block. On the early returns below, the callback is disposed without
                // Continue being called and no response stream is set.
                using (callback)
                {
                    try
                    {
                        if (request != null && request.PostData != null && request.PostData.Elements != null)
                        {
                            var postDataElements = request.PostData.Elements;
                            var charSet = request.GetCharSet();
                            var firstElement = postDataElements[0];

                            // When the first element holds bytes, the body of every element is
                            // decoded with the request charset and joined in order. Otherwise
                            // nothing is joined and requestBody stays empty.
                            requestBody = postDataElements.Where(s => firstElement.Type == PostDataElementType.Bytes)
                            .Aggregate<IPostDataElement, string>(string.Empty,
                            (current, element) =>
                            { return current + element.GetBody(charSet); });

                            // A body whose first element is not raw bytes, such as a file element,
                            // is not handled, so the method returns before any parsing.
                            if (firstElement.Type != PostDataElementType.Bytes)
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }

                        AsmxWrapperClasses.Envelope body;
                        var reader = new XmlSerializer(typeof(AsmxWrapperClasses.Envelope));
                        // A body that does not match the Envelope schema throws here. That lands
                        // in the outer catch, which only logs, so no response is produced.
                        body = (AsmxWrapperClasses.Envelope)reader.Deserialize(GenerateStreamFromString(requestBody));

                        string endpoint = Regex.Match(requestBody, @"http(s?)://(.*)/SAAMarkingSDKAdaptor.asmx", RegexOptions.IgnoreCase).Groups[2].Value;

                        ProcessResult processResult = null;

                        // This inner try/catch turns any failure in the dispatch into a SOAP error
                        // response with status 500. That includes unknown operations, bad numbers
                        // and a missing XML node. The finally block hands the result to a handler
                        // in both cases.
                        try
                        {
                            processResult = ProcessRequestBody(body.Body);
                            StatusCode = 200;
                        }
                        catch (Exception ex)
                        {
                            Logger.GetInstance().LogError($"Error occurred processing exam asmx request {endpoint}. Exception message: {ex.Message}. Stack Trace: {ex.StackTrace}", nameof(SecureClient), System.Reflection.MethodBase.GetCurrentMethod().Name, 345);
                            processResult = GetSoapErrorResponse(endpoint);
                            StatusCode = 500;
                        }
                        finally
                        {
                            // The factory picks a handler from the runtime type of processResult.
                            // It receives the callback and ICommunications so the handler can act
                            // itself.
                            Stream stream = ProcessResultHandlerFactory.CreateProcessResultHandler(processResult, callback, Communications).Proceed();

                            // A null stream leaves Stream and ResponseLength unset, and Continue
                            // is not called from here.
                            if (stream != null)
                            {
                                ResponseLength = stream.Length;
                                Stream = stream;

                                // Path.GetExtension(".xml") returns ".xml", so the MIME type is
                                // always the one MimeTypeMap gives for XML.
                                MimeType = MimeTypeMap.GetMimeType(Path.GetExtension(".xml"));

                                callback.Continue();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance().LogException(ex, nameof(SecureClient), System.Reflection.MethodBase.GetCurrentMethod().Name, 346);
                        Logger.GetInstance().LogError(ex.Message, nameof(SecureClient), System.Reflection.MethodBase.GetCurrentMethod().Name);
                    }
                }
            });
        }

        /// <summary>
        /// Only the first non-null member in this chain is handled. Branches with empty bodies
        /// leave result empty, which yields a DataProcessResult over an empty string. Numeric
        /// fields go through int.Parse, which throws on null or non-numeric text, and the caller
        /// turns that into a 500 fault.
        /// </summary>
        public ProcessResult ProcessRequestBody(AsmxWrapperClasses.Body requestBody)
        {
            string result = string.Empty;

            if (requestBody.InitialiseAliasTerms != null)
            {
                result = WrapTextToAsmxResponse("InitialiseAliasTerms", Communications.GetAliasTermsForDeliverySync(requestBody.InitialiseAliasTerms.LanguageCode, true));
            }
            else if (requestBody.GetGAMeasurementIDFromConfiguration != null)
            {
            }
            else if (requestBody.ValidateKeycodeForHtml != null)
            {
                // bool.Parse accepts only "true" or "false" in any letter case. Any other value
                // throws and takes the fault path.
                string vKeyCodeResult = Communications.ValidateKeycodeSync(requestBody.ValidateKeycodeForHtml.KeyCode, requestBody.ValidateKeycodeForHtml.Hash, bool.Parse(requestBody.ValidateKeycodeForHtml.IsPrecacheMode), null);
              
                result = vKeyCodeResult;

                //Check if Fault Exist in the validate response. If not add an empty fault node with sucess. 
                //If Fault exist then no changes to the output response
                XmlDocument aXmlDocument = new XmlDocument();
                // The keycode result must be well-formed XML. Otherwise LoadXml throws and the
                // request gets the SOAP error response.
                aXmlDocument.LoadXml(result);
                XmlNodeList nodeList = aXmlDocument.GetElementsByTagName("faultcode");
                if (nodeList != null && nodeList.Count == 0)
                {
                    // Adds the faultcode node only when none exists anywhere in the document. It
                    // is appended as the last child of the soapenv:Envelope root, matched by its
                    // literal prefixed name.
                    XmlNode faultNode = aXmlDocument.CreateNode(XmlNodeType.Element,"faultcode", string.Empty);
                    faultNode.InnerText = "Success";
                    aXmlDocument.SelectSingleNode("*[name()='soapenv:Envelope']").AppendChild(faultNode);
                }
                
                // Wrapping happens after the append, so the wrapped text includes the added
                // "Success" faultcode.
                result = WrapTextToAsmxResponse("ValidateKeycodeForHtml", aXmlDocument.OuterXml.ToString());

                // If this path is missing, aXmlNode is null and the next line throws, which ends
                // in the 500 fault response.
                XmlNode aXmlNode = aXmlDocument.SelectSingleNode("*[name()='soapenv:Envelope']/*[name()='soapenv:Body']/*[name()='p8278-1:main_01Response']/ExecuteLear");
                XmlAttribute statusAttribute = aXmlNode.Attributes["testResult"];
                bool isSuccess = false;

                if (statusAttribute != null)
                {
                    // Success is any testResult other than "FAIL". A missing attribute leaves
                    // isSuccess false.
                    isSuccess = statusAttribute.Value != "FAIL";
                }
                if (isSuccess)
                {
                    return DataProcessResult.FromString(result);
                }

                // When Create returns null, control falls to the end of the method and the same
                // wrapped result is returned as a DataProcessResult.
                ProcessResult switchToLocalDiskdrive = SwitchToFlashDriverProcessResult.Create(requestBody.ValidateKeycodeForHtml.KeyCode, result);

                if (switchToLocalDiskdrive != null)
                {
                    return switchToLocalDiskdrive;
                }
            }
            else if (requestBody.GetAliasTerms != null) {
                result = WrapTextToAsmxResponse("GetAliasTerms", Communications.GetAliasTermsForDeliverySync(requestBody.GetAliasTerms.LanguageCode, true));
            }
            else if(requestBody.ValidateKeycode != null) {
            }
            else if (requestBody.ValidatePin != null)
            {
                result = WrapTextToAsmxResponse("ValidatePin", Communications.ValidatePinSync(requestBody.ValidatePin.PinNumber));
            }
            else if (requestBody.ValidateResumeCode != null)
            {
                // Getting the result and wrapping it in two steps gives the same outcome as the
                // one-line form used by other branches.
                result = Communications.ValidateResumeCodeSync(requestBody.ValidateResumeCode.ResumeCode);
                result = WrapTextToAsmxResponse("ValidateResumeCode", result);
            }
            else if (requestBody.ConfirmCandidateDetails != null)
            {
            }
            else if (requestBody.ConfirmCandidateDetailsForHtml != null)
            {
                result = WrapTextToAsmxResponse("ConfirmCandidateDetailsForHtml", Communications.ConfirmCandidateDetailsSync(requestBody.ConfirmCandidateDetailsForHtml.Token, int.Parse(requestBody.ConfirmCandidateDetailsForHtml.ExamInstanceId), requestBody.ConfirmCandidateDetailsForHtml.KeyCode, requestBody.ConfirmCandidateDetailsForHtml.Hash));
            }
            else if (requestBody.GetExamScript != null)
            {
                result = WrapTextToAsmxResponse("GetExamScript", Communications.GetExamScriptSync(null));
            }
            else if (requestBody.GetExamInstanceStatus != null)
            {
                result = WrapTextToAsmxResponse("GetExamInstanceStatus", Communications.GetExamInstanceStatusSync());
            }
            else if (requestBody.SetExamUserNavigationAndItemResponses != null)
            {
                result = WrapTextToAsmxResponse("SetExamUserNavigationAndItemResponses", Communications.SetExamUserNavigationAndItemResponsesSync(requestBody.SetExamUserNavigationAndItemResponses.UserNavigationAndItemXml));
            }
            else if (requestBody.GetItemResponse != null)
            {
                result = WrapTextToAsmxResponse("GetItemResponse", Communications.GetItemResponseSync(requestBody.GetItemResponse.ItemId, int.Parse(requestBody.GetItemResponse.ItemVersion), requestBody.GetItemResponse.Hash));
            }
            else if (requestBody.SubmitExam != null || requestBody.GetResultForExamInstance != null)
            {
            }
            else if (requestBody.DestroyToken != null)
            {
                result = WrapTextToAsmxResponse("DestroyToken", Communications.DestroyTokenSync(requestBody.DestroyToken.Token));
            }
            else if (requestBody.SyncSecureLocalLogsintoSecureAsessCentralserver != null)
            {
                result = WrapTextToAsmxResponse("SyncSecureLocalLogsintoSecureAsessCentralserver", Communications.SyncSecureLocalLogsintoSecureAsessCentralserverSync(requestBody.SyncSecureLocalLogsintoSecureAsessCentralserver.DataXML));
            }
            else if (requestBody.SubmitExamForHtml != null)
            {
                // The token argument is passed as an empty string. Only the exam instance id and
                // the hash come from the request.
                result = Communications.SubmitExamSync(string.Empty, int.Parse(requestBody.SubmitExamForHtml.ExamInstanceId), requestBody.SubmitExamForHtml.Hash);
                result = WrapTextToAsmxResponse("SubmitExamForHtml", result);
            }
            else if (requestBody.GetExamSummaryFeedbackResultForExamInstance != null)
            {
                result = Communications.GetExamSummaryFeedbackResultForExamInstanceSync();
                result = WrapTextToAsmxResponse("GetExamSummaryFeedbackResultForExamInstance", result);
            }
            else if (requestBody.GetDocumentListForItemHtml != null)
            {
                result = Communications.GetDocumentListForItemSync(requestBody.GetDocumentListForItemHtml.Token, requestBody.GetDocumentListForItemHtml.ItemId, int.Parse(requestBody.GetDocumentListForItemHtml.ExamSessionId));
                result = WrapTextToAsmxResponse("GetDocumentListForItemHtml", result);
            }
            else if (requestBody.DeleteDocument != null)
            {
                result = Communications.DeleteUploadedDocumentSync(requestBody.DeleteDocument.Token, requestBody.DeleteDocument.ItemId, int.Parse(requestBody.DeleteDocument.ExamSessionId), int.Parse(requestBody.DeleteDocument.DocumentId));
                result = WrapTextToAsmxResponse("DeleteDocument", result);
            }
            else if (requestBody.RenameDocument != null)
            {
                result = Communications.RenameDocumentSync(requestBody.RenameDocument.Token, requestBody.RenameDocument.ItemId, int.Parse(requestBody.RenameDocument.ExamSessionId), int.Parse(requestBody.RenameDocument.DocumentId), requestBody.RenameDocument.NewFileName);
                result = WrapTextToAsmxResponse("RenameDocument", result);
            }

            else if (requestBody.GetSectionSummaryFeedbackResultForExamInstance != null)
            {
                result = Communications.GetSectionSummaryFeedbackResultForExamInstance(requestBody.GetSectionSummaryFeedbackResultForExamInstance.SectionId);
                result = WrapTextToAsmxResponse("GetSectionSummaryFeedbackResultForExamInstance", result);
            }
            else if (requestBody.GetSectionPercentage != null)
            {
                result = Communications.GetSectionPercentage(requestBody.GetSectionPercentage.SectionId);
                result = WrapTextToAsmxResponse("GetSectionPercentage", result);
            }
            else if (requestBody.GetNextItemForBranchingSection != null)
            {
                // Convert.ToInt32 returns 0 for a null string, where int.Parse would throw. A
                // missing section id therefore reaches GetNextQuestionSync as 0.
                result = Communications.GetNextQuestionSync(Convert.ToInt32(requestBody.GetNextItemForBranchingSection.CurrentSectionId), requestBody.GetNextItemForBranchingSection.CurrentItemId);
                result = WrapTextToAsmxResponse("GetNextItemForBranchingSection", result);
            }
            else if (requestBody.UploadAudio != null)
            {
                // Each incoming chunk is copied field by field into the core AudioChunk model. If
                // AudioChunks or Chunks is null, this throws and leads to the fault response.
                result = Communications.UploadCandidateAudio(Convert.ToInt32(requestBody.UploadAudio.DocumentId), requestBody.UploadAudio.ItemId, Convert.ToInt32(requestBody.UploadAudio.ExamInstanceId), requestBody.UploadAudio.AudioChunks.Chunks.Select(a => new SecureClientCore.Model.AudioChunk { ChunkId = a.ChunkId, Attempt = a.Attempt, Content = a.Content }).ToList(), requestBody.UploadAudio.SaveAllAttempts);
                result = WrapTextToAsmxResponse("UploadAudio", result);
            }
            else if (requestBody.DownloadAudio != null)
            {
                result = Communications.DownloadAudio(Convert.ToInt32(requestBody.DownloadAudio.DocumentId), requestBody.DownloadAudio.ItemId, Convert.ToInt32(requestBody.DownloadAudio.ExamInstanceId));
                result = WrapTextToAsmxResponse("DownloadAudio", result);
            }
            else if (requestBody.SubmitSection != null)
            {
                result = Communications.SubmitSectionSync(requestBody.SubmitSection.Token, int.Parse(requestBody.SubmitSection.ExamInstanceId), requestBody.SubmitSection.SectionId, requestBody.SubmitSection.Hash);
                result = WrapTextToAsmxResponse("SubmitSection", result);
            }
            else
            {
                // The caller catches this and sends the SOAP error response with status 500.
                throw new ArgumentException("Unknown light client asmx request");
            }

            return DataProcessResult.FromString(result);
        }

    }
}
