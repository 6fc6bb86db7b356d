/*
 * Handles exam submission, section outcome submission, result and feedback lookups, server time,
 * and asset and document transfer by passing each request to the local exam store, the server
 * communications object or the documents service. Most methods share one error pattern: XML and
 * other general exceptions are logged as critical and rethrown as a CCoreException with the
 * AssessmentServiceException code. A CCoreException is instead logged and turned into an error
 * reply through m_helper.BuildFullReturn and BuildReturnDataOnError. Void methods hand their
 * results to buildReturnData, while the Sync variants return the string. Exam submission stops the
 * scheduled response upload first, then either replies at once and submits to the server on a new
 * thread, or records that the exam was submitted offline.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Surpass.Common.Errors;
using Surpass.Common.Model.Sections.Enums;
using SecureClient.Common;
using SecureClientCore.AssessmentService;
using SecureClientCore.Logging;
using SecureClientCore.Sync;
using SecureClientCore.Utility;
using SecureClientCore.Utility.Audio;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        /// <summary>
        /// Gets the item response.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <param name="itemVersion">The item version.</param>
        /// <param name="hash">The hash.</param>
        /// <returns></returns>
        private string getItemResponse(string itemId, int itemVersion, string hash) //NOSONAR
        {
            // Reads the stored response for the item id, version and hash from the local exam. The
            // handlers are checked in order, so XmlException and CCoreException are matched before
            // the general Exception handler.
            try
            {
                return m_localExam.GetItemResponse(itemId, itemVersion, hash);
            }
            catch (System.Xml.XmlException exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "uif", "due", "1425");
                // Wraps the failure in a CCoreException with the AssessmentServiceException code,
                // so callers see a single error code for every XML failure.
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "uif", "due", "1426");
                // A CCoreException is not passed on. Its message and error code become the
                // returned string, so callers must check the string for an error reply.
                return BuildReturnDataOnError(m_helper.BuildFullReturn(cce.Message, cce.ErrorCode));
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "uif", "due", "1427");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
        }

        /// <summary>
        /// Submit the current exam.
        ///     
        /// </summary>
        /// <param name="token"></param>
        /// <param name="examInstanceId"></param>
        /// <param name="hash"></param>
        public void SubmitExam(string token, int examInstanceId, string hash)
        {
            // Discards the summary string. Unlike SubmitExamSync, this method does not catch
            // CCoreException, so the exceptions rethrown by SubmitExamInternal reach the caller.
            SubmitExamInternal(token, examInstanceId, hash);
        }

        /// <summary>
        /// Submit the current exam.
        ///     
        /// </summary>
        /// <param name="token"></param>
        /// <param name="examInstanceId"></param>
        /// <param name="hash"></param>
        /// <returns>The exam summary</returns>
        public string SubmitExamSync(string token, int examInstanceId, string hash)
        {
            try
            {
                // A CCoreException rethrown from SubmitExamInternal's XML or general handlers is
                // caught below. It is returned as a plain BuildFullReturn string, without
                // BuildReturnDataOnError.
                return SubmitExamInternal(token, examInstanceId, hash);
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "uiw", "ful", "1428");
                return m_helper.BuildFullReturn(cce.Message, cce.ErrorCode);
            }
        }

        /// <summary>
        /// Marks a section in the local exam, sends its outcome to the server, and returns a
        /// message naming that outcome.
        /// </summary>
        public string SubmitSectionSync(string token, int examInstanceId, int sectionId, string hash) // NOSONAR
        {
            string returnData = null;
            try
            {
                // The Outcome of the local marking result is the value reported to the server and
                // named in the reply.
                var markingResult = m_localExam.GetMarkedSectionOutcome(sectionId);
                m_serverCommunications.SubmitSectionOutcome(token, examInstanceId, sectionId, markingResult.Outcome, hash);
                // The "G" format gives the enum member's name, for example the name of a pass
                // outcome. If the value is not a defined member, it gives the number as text.
                returnData = string.Format("Outcome of section has been marked: {0}", Enum.Format(typeof(ESectionOutcome), markingResult.Outcome, "G"));
            }

            catch (System.Xml.XmlException exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "tff", "fur", "1429");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "tff", "fur", "1430");
                // The error reply is stored in returnData, so it falls through to the single
                // return at the end.
                returnData = BuildReturnDataOnError(m_helper.BuildFullReturn(cce.Message, cce.ErrorCode));
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "tff", "fur", "1431");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            return returnData;
        }

        /// <summary>
        /// Submit the current exam.
        ///     
        /// </summary>
        /// <param name="token"></param>
        /// <param name="examInstanceId"></param>
        /// <param name="hash"></param>
        /// <returns>The exam summary</returns>
        private string SubmitExamInternal(string token, int examInstanceId, string hash) //NOSONAR
        {
            try
            {
                // Stops the scheduled response upload thread before the local exam is submitted.
                // Both branches below depend on the local submission that follows.
                StopScheduledResponseUploadThread();
                // This output is only used in the offline branch. The online branch replies with a
                // fake submit return instead.
                string submitExamOutput = m_localExam.SubmitExam();
                // The online path is taken only when both conditions hold. The quick server check
                // runs only when the connection reports IsConnectedWithoutMasterConnection;
                // otherwise the code falls through to the offline path.
                if (m_connection.IsConnectedWithoutMasterConnection && m_connection.QuicklyCheckForServerConnectionOnce()) // NOSONAR
                {
                    // Builds an immediate reply from local data (argument false), so the caller
                    // does not wait for the server submission.
                    var fakeResult = m_localExam.GetFakeSubmitExamReturn(false);
                    var returnData = buildReturnData(fakeResult, "duf");

                    // A new Thread is a foreground thread by default, so it can keep the process
                    // alive until IssueSubmitExam finishes. Exceptions thrown on it are not caught
                    // by this method's handlers. The connection check is repeated there and its
                    // result is ignored.
                    Thread asyncThread = new Thread(() =>
                    {
                        m_connection.QuicklyCheckForServerConnectionOnce();
                        IssueSubmitExam(token, hash, examInstanceId);
                    });
                    asyncThread.Start();

                    // Returns before the thread finishes. On this path m_isOfflineAtSubmission is
                    // not set and nullProperties is not called.
                    return returnData;
                }

                // Records that the exam was submitted without the online path being taken.
                m_isOfflineAtSubmission = true;
                string result = buildReturnData(submitExamOutput, "duf");
                // Null all the properties for the business objects.
                if (m_commandLineArgs.IsHtmlResilence == false)
                {
                    // The business object properties are only cleared when IsHtmlResilence is
                    // false; in resilience mode they are kept after submission.
                    nullProperties(true);
                }
                return result;
            }
            catch (System.Xml.XmlException exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "dvt", "duf", "1432");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "dvt", "duf", "1433");
                return BuildReturnDataOnError(m_helper.BuildFullReturn(cce.Message, cce.ErrorCode));
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "dvt", "duf", "1434");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
        }

        /// <summary>
        /// Gets the result for the exam instance.
        /// </summary>
        public void GetResultForExamInstance()
        {
            try
            {
                // Passes false, unlike the feedback method that passes true. This void method
                // produces output only through what buildReturnData does with the result.
                var result = m_localExam.GetResultForExam(false);
                buildReturnData(result, "ubp");
            }
            catch (System.Xml.XmlException exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "ubp", "ubj", "1435");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "ubp", "ubj", "1436");
                BuildReturnDataOnError(m_helper.BuildFullReturn(cce.Message, cce.ErrorCode));
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "ubp", "ubj", "1437");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
        }

        public void GetExamSummaryFeedbackResultForExamInstance() // NOSONAR
        {
            // Discards the returned string, and lets CCoreExceptions from the helper reach the
            // caller.
            GetExamSummaryFeedbackResult();
        }

        public string GetExamSummaryFeedbackResultForExamInstanceSync() // NOSONAR
        {
            try
            {
                // Same as the void variant, but a CCoreException rethrown by the helper becomes a
                // BuildFullReturn string instead of propagating.
                return GetExamSummaryFeedbackResult();
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "ude", "bsu", "1438");
                return m_helper.BuildFullReturn(cce.Message, cce.ErrorCode);
            }
        }

        private string GetExamSummaryFeedbackResult()
        {
            string examResult = null;
            string returnData = null;

            try
            {
                // Times only the GetResultForExam(true) call. Elapsed milliseconds are read before
                // the watch is stopped and logged as a debug event.
                Stopwatch watch = new Stopwatch();
                watch.Start();
                examResult = m_localExam.GetResultForExam(true);
                Logger.GetInstance().LogDebugEvent(string.Format("Time {0}", watch.ElapsedMilliseconds), "ude", "bsu", "1439");
                watch.Stop();
                // The result goes through buildReturnData under its own tag, and that call's
                // output is what the method returns.
                returnData = buildReturnData(examResult, "dug");
            }
            catch (System.Xml.XmlException exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "ude", "bsu", "1440");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "ude", "bsu", "1441");
                // The error reply is stored so it reaches the single return below.
                returnData = BuildReturnDataOnError(m_helper.BuildFullReturn(cce.Message, cce.ErrorCode));
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "ude", "bsu", "1442");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }

            return returnData;
        }

        /// <summary>
        /// Gets the result for section.
        /// </summary>
        /// <param name="sectionId">The section id.</param>
        /// <returns>The section results</returns>
        public string GetSectionSummaryFeedbackResultForExamInstance(string sectionId)
        {
            try
            {
                // The section id arrives as a string. Convert.ToInt32 gives 0 for null, and throws
                // FormatException or OverflowException for bad text, which the general handler
                // rethrows as a CCoreException.
                string result = m_localExam.GetResultForSection(System.Convert.ToInt32(sectionId));
                return buildReturnData(result, "fua");
            }
            catch (System.Xml.XmlException exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "fua", "buh", "1443");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "fua", "buh", "1444");
                return BuildReturnDataOnError(m_helper.BuildFullReturn(cce.Message, cce.ErrorCode));
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "fua", "buh", "1445");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
        }

        public string GetSectionPercentage(string sectionId) // NOSONAR
        {
            try
            {
                // Unlike the section feedback method, the id is passed on as a string without
                // conversion.
                string result = m_localExam.GetSectionPercentage(sectionId);
                return buildReturnData(result, "tfg");
            }
            catch (System.Xml.XmlException exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "tfg", "tix", "1446");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "tfg", "tix", "1447");
                return BuildReturnDataOnError(m_helper.BuildFullReturn(cce.Message, cce.ErrorCode));
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "tfg", "tix", "1448");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
        }

        /// <summary>
        /// Gets the system time from the assessment service when connected.
        /// </summary>
        /// <param name="token"></param>
        public void GetSystemTime(string token) // NOSONAR
        {
            try
            {
                // When not connected, the CCoreException thrown here is caught by this method's
                // own CCoreException handler. It is logged and turned into an error reply, so no
                // exception escapes in that case.
                if (m_connection.IsConnected == false)
                {
                    Logger.GetInstance().LogCriticalError("Server System time not configured!", "vux", "vud", "1449");
                    throw new CCoreException(EErrorCodes.ServerSystemTimeNotConfiguredForTimer);
                }
                else
                {
                    // The time comes from the web assessment service using the caller's token, and
                    // is passed on through buildReturnData.
                    buildReturnData(m_assessmentServiceWeb.GetSystemTime(token), "vux");
                }
            }
            catch (System.Xml.XmlException exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "vux", "vud", "1450");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "vux", "vud", "1451");
                BuildReturnDataOnError(m_helper.BuildFullReturn(cce.Message, cce.ErrorCode));
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "vux", "vud", "1452");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
        }

        /// <summary>
        /// Gets the path of a downloaded asset.
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="documentId"></param>
        /// <param name="examSessionId"></param>
        public void GetDownloadAssetPath(string itemId, int documentId, int examSessionId) // NOSONAR
        {
            try
            {
                DateTime dtStartTime = System.DateTime.Now;
                string dbResult = "";
                // The local call takes the session id before the document id, which is the reverse
                // of this method's parameter order.
                dbResult = m_localExam.GetDownloadAssetPath(itemId, examSessionId, documentId);
                // Failures inside buildReturnData are logged here and kept from the outer
                // handlers, so no error reply is built for them.
                try
                {
                    buildReturnData(dbResult, "vky");
                }
                catch (Exception exception)
                {
                    Logger.GetInstance().LogException(exception, "vky", "vkh", "1453");
                }
            }
            catch (System.Xml.XmlException exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "vky", "vkh", "1454");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "vky", "vkh", "1455");
                BuildReturnDataOnError(m_helper.BuildFullReturn(cce.Message, cce.ErrorCode));
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "vky", "vkh", "1456");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
        }

        /// <summary>
        /// Saves an uploaded asset.
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="doucumentId"></param>
        /// <param name="examSessionId"></param>
        /// <param name="base64data"></param>
        /// <param name="encodeParam"></param>
        public void UploadAsset(string itemId, int doucumentId, int examSessionId, string base64data, int encodeParam)  // NOSONAR
        {
            ILogger logger = Logger.GetInstance();
            try
            {
                // Invalid base64 throws FormatException and null throws ArgumentNullException.
                // Both reach the general handler and are rethrown as a CCoreException.
                byte[] byteData = Convert.FromBase64String(base64data);

                //Audio data is decompressed from 3 bytes to 2 bytes
                int isMp3Result = 0;
                var decompressor = new CAS3ByteDecompressor();
                // Decompression runs for every upload. Its output is only used for MP3 conversion;
                // otherwise the original decoded bytes are stored.
                byte[] decompressedData = decompressor.Decompress(byteData);
                // An encodeParam of 1 requests MP3 conversion; any other value stores the data as
                // decoded, with a flag of 0.
                if (encodeParam == 1)
                {
                    try
                    {
                        var audioConvert = new CAudioConverter();
                        // The channel setting is read from the app config and must fit in a
                        // UInt16. If it cannot be read or converted, the catch below leaves the
                        // upload unconverted.
                        var audioFormatValue = Convert.ToUInt16(ConstantsFactory.GetConstants()
                            .GetIntFromAppConfig(Constants.AUDIO_CHANNEL_KEY));
                        var audioConvertResult = audioConvert.ConvertRawToMp3(decompressedData, audioFormatValue);
                        // Example: with encodeParam 1 and a successful conversion, the MP3 output
                        // is stored with flag 1. If conversion fails or throws, the decoded
                        // original bytes are stored with flag 0.
                        if (audioConvertResult.Success == true)
                        {
                            byteData = audioConvertResult.Output;
                            isMp3Result = encodeParam;  //If success, encodeParam mean whether is MP3 or not
                        }
                    }
                    catch (Exception)
                    {
                    }

                }

                DateTime dtStart = System.DateTime.Now;
                
                // Stores the bytes under the document, item and session ids, with the fixed label
                // "Candidate" and the MP3 flag.
                var response = m_localExam.InsertAsset(doucumentId, itemId, examSessionId, "Candidate", byteData, isMp3Result);

                buildReturnData(response, "ses");
                DateTime dtEnd = System.DateTime.Now;

                // Covers both the insert and buildReturnData, but not the decoding or conversion.
                TimeSpan totalTimeSpan = dtEnd.Subtract(dtStart);
                logger.LogDebugEvent("Save Asset Time." + totalTimeSpan.Milliseconds + "(ms)", "ses", "sem", "1457");
            }
            catch (System.Xml.XmlException exception)
            {
                logger.LogCriticalError(exception.Message, "ses", "sem", "1458");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            catch (CCoreException cce)
            {
                logger.LogException(cce, "ses", "sem", "1459");
                BuildReturnDataOnError(m_helper.BuildFullReturn(cce.Message, cce.ErrorCode));
            }
            catch (Exception exception)
            {
                logger.LogCriticalError(exception.Message, "ses", "sem", "1460");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
        }

#pragma warning disable MA0051
        public void UploadDocument(string documentId, string itemId, string examSessionId, int maxFileSize, string supportedFileTypes) // NOSONAR
#pragma warning restore MA0051
        {
            ILogger logger = Logger.GetInstance();
            try
            {
                // The request's values are kept in fields before AttachMediaFile is scheduled,
                // because the call below passes none of them to it.
                m_savedDocId = documentId;
                m_savedItemId = itemId;
                m_savedExamSessionId = examSessionId;
                m_savedMaxFileSize = maxFileSize;
                m_savedSupportedFileTypes = supportedFileTypes;

                //Start time
                DateTime dtStart = System.DateTime.Now;

                try
                {
                    // Hands AttachMediaFile to RunFunctionInAMoment with the value 100. Any
                    // exception from that call is logged here, and the timing log still runs.
                    CHelperMethods.RunFunctionInAMoment(new CHelperMethods.RunFunctionInAMoment_handler(AttachMediaFile), 100);
                }
                catch (Exception exception)
                {
                    logger.LogException(exception, "set", "sev", "1461");
                }

                DateTime dtEnd = System.DateTime.Now;
                TimeSpan totalTimeSpan = dtEnd.Subtract(dtStart);
                logger.LogDebugEvent("Save file Time." + totalTimeSpan.Milliseconds + "(ms)", "set", "sev", "1462");
            }
            catch (System.Xml.XmlException exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "set", "sev", "1463");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            catch (CCoreException cce)
            {
                Logger.GetInstance().LogException(cce, "set", "sev", "1464");
                BuildReturnDataOnError(m_helper.BuildFullReturn(cce.Message, cce.ErrorCode));
                // Returns after building the error reply; the finally block still runs.
                return;
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogCriticalError(exception.Message, "set", "sev", "1465");
                throw new CCoreException(exception.InnerException, EErrorCodes.AssessmentServiceException);
            }
            finally
            {
                // The dialog reference is cleared on every exit, including the rethrow paths.
                if (m_openFileDialog != null)
                {
                    m_openFileDialog = null;
                }
            }
        }

        /// <summary>
        /// For diagram uploading action
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="itemId"></param>
        /// <param name="examSessionId"></param>
        /// <param name="fileName"></param>
        /// <param name="maxFileSize"></param>
        /// <param name="fileData"></param>
        public void UploadDiagram(int documentId, string itemId, int examSessionId, string fileName, int maxFileSize, string fileData) // NOSONAR
        {
            var results = "";
            string methodName = "svw";
            // The diagram text is encoded as UTF-8 before upload. This method has no handler, so
            // service exceptions reach the caller unwrapped.
            results = m_documentsService.UploadDocument(documentId, itemId, examSessionId, fileName, maxFileSize, Encoding.UTF8.GetBytes(fileData));
            buildReturnData(results, methodName);
        }

        /// <summary>
        /// Downloads the diagram.
        /// </summary>
        /// <param name="documentId">The document id.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="examSessionId">The exam session id.</param>
        public void DownloadDiagram(int documentId, string fileName, string itemId, int examSessionId)  // NOSONAR
        {
            byte[] data = null;
            string results = null;
            string response = null;
            string methodName = "zyf";
            // The document bytes are returned through the ref argument, and the service's status
            // string goes to results.
            results = m_documentsService.GetUploadedDocument(itemId, examSessionId, documentId, ref data);
            // The bytes are decoded only when the status string starts with an XML declaration.
            if (results.StartsWith("<?xml version") == true)
            {
                response = Encoding.UTF8.GetString(data);
            }
            // When no bytes were decoded, response is null, and string.Format inserts an empty
            // string, giving <svg document='' />. Decoded content is placed in the single-quoted
            // attribute as it is.
            results = string.Format("<svg document='{0}' />", response);
            buildReturnData(results, methodName);
        }
    }
}
