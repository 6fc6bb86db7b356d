/*
 * Handles requests coming from the page script for item responses, exam and section submission,
 * results, server time and asset or document uploads. Each request goes to the local exam store,
 * the server or web service objects, or the documents service, and the answer passes through
 * buildReturnData. Most methods share one error pattern. A CCoreException is logged and turned
 * into an error payload through m_helper.BuildFullReturn and BuildReturnDataOnError. An
 * XmlException or any other exception is logged as critical and rethrown as a new CCoreException
 * built from its InnerException, with an interop error code. The Sync variants return the base
 * method's string and also catch those rethrown CCoreExceptions. Exam submission stops the
 * cached-upload thread, submits locally, then either answers at once and submits to the server on
 * a new thread or marks the exam as offline at submission.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Diagnostics;
using System.Threading;
using SecureClient.Common;
using SecureClientCore.Data;
using SecureClientCore.Local;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using SecureClientCore.Utility.CacheFile;
using SecureClientCore.Utility.Audio;
using SecureClientCore.Html.Events;
using SecureClientCore.Utility.CacheFile.Metadata;
using Surpass.BusinessLogic.Marking.SectionMarking.Interfaces;
using Surpass.Common.Model.Sections.Enums;
using Surpass.Common.Model.ExamSession.Enums;

namespace SecureClientCore
{
    /// <summary>
    /// This is the Interop class that communicates between the UI and the java script 
    /// </summary>
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        /// <summary>
        /// This is the common set of code between all get item calls
        /// </summary>
        /// <param name="assessmentName"></param>
        /// <param name="pageNumber"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        private string getItemResponseBase(string assessmentName, int pageNumber, string callback)
        {
            // Shared body of the get-item calls. The response comes straight from the local exam.
            // Only a CCoreException is turned into a returned error string; any other failure
            // leaves this method as a CCoreException.
            try
            {
                return m_localExam.GetItemResponse(assessmentName, pageNumber, callback);
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "getItemResponseBase", 1);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpXmlReadError);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "getItemResponseBase", 2);
                // The error text and code are first wrapped by m_helper, then passed through
                // BuildReturnDataOnError, and that result is what the caller receives in place of
                // an item response.
                return BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "getItemResponseBase", 3);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpGeneralException);
            }
        }

        
        /// <summary>
        /// This submits an exam to the server
        /// </summary>
        public void SubmitExam(string token, int examInstanceId, string hash)
        {
            // The string that SubmitExamBase returns is discarded here; SubmitExamSync is the
            // variant that hands it back to the caller.
            SubmitExamBase(token, examInstanceId, hash);
        }

        public string SubmitExamSync(string token, int examInstanceId, string hash)
        {
            try
            {
                // SubmitExamBase turns XmlException and general failures into a new CCoreException
                // and rethrows it, so those cases arrive at the catch below rather than escaping
                // this method.
                return SubmitExamBase(token, examInstanceId, hash);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "SubmitExamSync", 403);
                // Unlike the base method's own CCoreException handler, this returns the
                // BuildFullReturn output directly, without passing it through
                // BuildReturnDataOnError.
                return m_helper.BuildFullReturn(e.Message, e.ErrorCode);
            }
        }

        /// <summary>
        /// Reads the locally marked outcome of one section, reports it to the server, and returns
        /// that outcome to the script as a one-field JSON string.
        /// </summary>
        public string SubmitSectionSync(string token, int examInstanceId, int sectionId, string hash)
        {
            var result = "";

            try
            {
                // The outcome has to be read before the server call because the server call sends
                // it.
                var markResult = m_localExam.GetMarkedSectionOutcome(sectionId);

                m_serverCommunications.SubmitSectionOutcome(token, examInstanceId, sectionId, markResult.Outcome, hash);

                // The doubled braces are string.Format escapes for literal braces. For an outcome
                // whose ToString gives Pass, the result is {"sectionOutcome" : "Pass"}.
                result = string.Format("{{\"sectionOutcome\" : \"{0}\"}}", markResult.Outcome.ToString());
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "SubmitSectionSync", 502);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpXmlReadError);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "SubmitSectionSync", 509);
                // If the local read or the server submission raises a CCoreException, the caller
                // gets the error payload and no outcome.
                result = BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "SubmitSectionSync", 1005);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpGeneralException);
            }

            return result;
        }

        private string SubmitExamBase(string token, int examInstanceId, string hash)
        {
            try
            {
                var ret = string.Empty;

                string localExamReturn;

                // The background thread that uploads cached submitted exams is stopped before this
                // exam is submitted, so the two do not run at the same time.
                killUploadAllCachedSubmittedExamsThread();
                // The local submission happens on every path. Its return value is only used when
                // the immediate server branch below is not taken.
                localExamReturn = m_localExam.SubmitExam();

                // The server branch runs only when the connection reports itself connected without
                // a master connection and a single quick server check succeeds. In every other
                // case, including a failed check, execution falls through to the offline handling
                // below.
                if (m_connection.IsConnectedWithoutMasterConnection)
                {
                    if (m_connection.QuicklyCheckForServerConnectionOnce())
                    {
                        var fakeSubmitReturn = m_localExam.GetFakeSubmitExamReturn(false);
                        var returnData = buildReturnData(fakeSubmitReturn, "SubmitExam");
                        // The thread is neither kept nor joined, so this method returns before the
                        // server submission finishes. Exceptions raised on that thread are not
                        // seen by the catch blocks of this method.
                        new Thread(() => fakeSubmitExamToServer(token, examInstanceId, hash)).Start();
                        return returnData;
                    }
                }

                // This shared flag records that the submission was completed without the immediate
                // server path.
                m_isOfflineAtSubmission = true;

                ret = buildReturnData(localExamReturn, "SubmitExam");

                // The success message is sent only when the command line did not select HTML
                // resilience mode.
                if (m_commandLineArgs.IsHtmlResilence == false)
                {
                    SendMessageToFlashOfSuccessfulSubmission(true);
                }

                return ret;
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "SubmitExamBase", 4);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpXmlReadError);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "SubmitExamBase", 5);
                return BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "SubmitExamBase", 6);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpGeneralException);
            }
        }

        /// <summary>
        /// This gets the exam instance result for the current exam
        /// </summary>
        public void GetResultForExamInstance()
        {
            // The false argument asks GetResultForExam for the plain result; the summary feedback
            // method below passes true. The built return string is not kept.
            try
            {
                var returnData = m_localExam.GetResultForExam(false);

                buildReturnData(returnData, "GetResultForExamInstance");
                
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "GetResultForExamInstance", 7);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpXmlReadError);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "GetResultForExamInstance", 8);
                BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "GetResultForExamInstance", 9);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpGeneralException);
            }
        }

        /// <summary>
        /// This gets the data from the marked web service on the current server
        /// </summary>
        public void GetExamSummaryFeedbackResultForExamInstance()
        {
            // As with SubmitExam, the string is dropped here; the Sync variant below returns it.
            GetExamSummaryFeedbackResultForExamInstanceBase();
        }

        public string GetExamSummaryFeedbackResultForExamInstanceSync()
        {
            try
            {
                return GetExamSummaryFeedbackResultForExamInstanceBase();
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "GetExamSummaryFeedbackResultForExamInstanceSync", 401);
                return m_helper.BuildFullReturn(e.Message, e.ErrorCode);
            }
        }

        private string GetExamSummaryFeedbackResultForExamInstanceBase()
        {
            try
            {
                // Elapsed time is read for the log before Stop is called, so the logged figure
                // covers only the GetResultForExam call, not building the return data.
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                var returnData = m_localExam.GetResultForExam(true);
                Logger.GetInstance().LogDebugEvent("Building the results took: " + stopwatch.ElapsedMilliseconds + "ms", "CCommunications", "GetExamSummaryFeedbackResultForExamInstance");
                stopwatch.Stop();

                string ret = buildReturnData(returnData,
                    "GetExamSummaryFeedbackResultForExamInstance");
                return ret;
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "GetExamSummaryFeedbackResultForExamInstance", 10);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpXmlReadError);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "GetExamSummaryFeedbackResultForExamInstance", 11);
                return BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "GetExamSummaryFeedbackResultForExamInstance", 12);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpGeneralException);
            }
        }

        /// <summary>
        /// This gets the results data for a specific section in the exam instance
        /// </summary>
        /// <param name="sectionId"></param>
        /// <returns></returns>
        public string GetSectionSummaryFeedbackResultForExamInstance(string sectionId)
        {
            try
            {
                

                // Convert.ToInt32 turns a null id into section 0. A non-numeric id throws
                // FormatException, which reaches the general catch and becomes
                // InterOpGeneralException.
                var returnData = m_localExam.GetResultForSection(Convert.ToInt32(sectionId));

                var ret = buildReturnData(returnData, "GetSectionSummaryFeedbackResultForExamInstance");
                
                return ret;
                
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "GetSectionSummaryFeedbackResultForExamInstance", 13);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpXmlReadError);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "GetSectionSummaryFeedbackResultForExamInstance", 14);
                return BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "GetSectionSummaryFeedbackResultForExamInstance", 15);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpGeneralException);
            }
        }

        /// <summary>
        /// This gets the results data for a specific section in the exam instance
        /// </summary>
        /// <param name="sectionId"></param>
        /// <returns></returns>
        public string GetSectionPercentage(string sectionId)
        {
            try
            {
                // Unlike the section feedback call above, the id is passed to the local exam as a
                // string, without conversion here.
                var returnData = m_localExam.GetSectionPercentage(sectionId);

                var ret = buildReturnData(returnData, "GetSectionPercentage");
                return ret;
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "GetSectionPercentage", 16);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpXmlReadError);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "GetSectionPercentage", 17);
                return BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "GetSectionPercentage", 18);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpGeneralException);
            }
        }

        /// <summary>
        /// This gets the time from the server
        /// </summary>
        public void GetSystemTime(string token)
        {
            try
            {
                // When the connection is down, the NoConnection CCoreException thrown here is
                // caught by the CCoreException handler of this same method. The script therefore
                // gets an error payload instead of an exception.
                if (!m_connection.IsConnected)
                {
                    Logger.GetInstance().LogCriticalError("Connection is not currently up", "CCommunications", "GetSystemTime", 19);
                    throw new CCoreException(EErrorCodes.NoConnection);
                }

                // The server time comes from the web service and is passed through
                // buildReturnData; nothing is returned to the caller.
                buildReturnData(m_assessmentServiceWeb.GetSystemTime(token), "GetSystemTime");               
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "GetSystemTime", 20);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpXmlReadError);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "GetSystemTime", 21);
                BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "GetSystemTime", 22);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpGeneralException);
            }
        }

        /// <summary>
        /// Gets the path for the asset download to the cache
        /// </summary>
        public void GetDownloadAssetPath(string itemId, int documentId, int examSessionId)
        {
            try
            {
                var start = DateTime.Now;

                string returnData = "";
                returnData = m_localExam.GetDownloadAssetPath(itemId, examSessionId, documentId);

                // A failure while building the return data is only logged here, so it never
                // reaches the outer handlers or produces an error payload.
                try
                {
                    buildReturnData(returnData, "GetDownloadAssetPath");
                }
                catch (Exception e)
                {
                    Logger.GetInstance().LogException(e, "CCommunications", "GetDownloadAssetPath");
                }
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "GetDownloadAssetPath", 23);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpXmlReadError);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "GetDownloadAssetPath", 24);
                BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "GetDownloadAssetPath", 25);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpGeneralException);
            }
        }

        /// <summary>
        /// Gets the path for the asset upload to the cache
        /// </summary>
        public void UploadAsset(string itemId, int doucumentId, int examSessionId, string base64data, int encodeParam)
        {

            try
            {
                byte[] tmpDataBuffer;
                // Invalid base64 throws FormatException, which ends in the general catch as
                // InterOpGeneralException.
                tmpDataBuffer = Convert.FromBase64String(base64data);
                
                // The empty array is replaced by the decompressor's output on the next lines; only
                // that decompressed data is offered to the audio converter.
                var rawFileBytes = new byte[]{};


                var d = new CAS3ByteDecompressor();
                rawFileBytes = d.Decompress(tmpDataBuffer);
                

                // The cache entry is stored with the mp3 extension whether or not the conversion
                // below runs or succeeds.
                const string fileExtension = "mp3";
                // This stays 0 unless encodeParam is 1 and the conversion succeeds. For example,
                // encodeParam 1 with a successful conversion stores 1; encodeParam 2, or a failed
                // conversion, stores 0.
                int finalEncodeParam = 0;
                if (encodeParam == 1)
                {
                    try
                    {
                        var b = new CAudioConverter();
                        // The configured BitRate must fit an unsigned 16-bit value (0 to 65535). A
                        // larger or negative value throws OverflowException, which the empty catch
                        // swallows, so the data is stored unconverted.
                        var bitrate = Convert.ToUInt16(ConstantsFactory.GetConstants().GetIntFromAppConfig("BitRate"));
                        var conversionResult = b.ConvertRawToMp3(rawFileBytes, bitrate);
                        if (conversionResult.Success)
                        {
                            // Only on success is the buffer replaced with mp3 output. Otherwise
                            // tmpDataBuffer still holds the base64-decoded bytes as received,
                            // before decompression.
                            tmpDataBuffer = conversionResult.Output;
                            finalEncodeParam = encodeParam;
                        }
                    }
                    catch (Exception)
                    {
                        //encode failed
                    }
                }

                                               

                var start = DateTime.Now;

                // The cache insert receives the buffer chosen above and the encode flag that
                // records whether conversion happened.
                var returnData = m_localExam.InsertAsset(doucumentId, itemId, examSessionId, fileExtension, tmpDataBuffer, finalEncodeParam);
                buildReturnData(returnData, "UploadAsset");

                var end = DateTime.Now;

                var elapsedTime = end.Subtract(start);

                // TimeSpan.Milliseconds is only the millisecond part of the interval, so an upload
                // taking 1.25 seconds logs 250ms.
                Logger.GetInstance().LogDebugEvent($"Amount of time to process upload to cache: {elapsedTime.Milliseconds}ms", "CCommunications", "UploadAsset");

                return;

            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "UploadAsset", 26);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpXmlReadError);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "UploadAsset", 27);
                BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
                return;
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "UploadAsset", 28);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpGeneralException);
            }
        }

        /// <summary>
        /// The arguments are stored in m_saved fields because continueUploadDoc runs later and
        /// takes no parameters. A second call before it runs overwrites the values saved by the
        /// first.
        /// </summary>
        public void UploadDocument(string documentId, string itemId, string examSessionId, int maxFileSize, string supportedFileTypes)
        {

            try
            {
                m_savedDocId = documentId;

              

                m_savedItemId = itemId;
                m_savedExamSessionId = examSessionId;
                m_savedMaxFileSize = maxFileSize;
                m_savedSupportedFileTypes = supportedFileTypes;


                var start = DateTime.Now;

                try
                {
                    // Scheduling errors are logged and swallowed here. Errors inside
                    // continueUploadDoc itself surface wherever that deferred call runs, not in
                    // this method.
                    CHelperMethods.RunFunctionInAMoment(continueUploadDoc);
                }
                catch (Exception e)
                {
                    Logger.GetInstance().LogException(e, "CCommunications", "UploadDocument");
                }

                var end = DateTime.Now;

                var elapsedTime = end.Subtract(start);

                // The timed span covers only saving the fields and scheduling, not the deferred
                // upload.
                Logger.GetInstance().LogDebugEvent($"Amount of time to process upload to cache: {elapsedTime.Milliseconds}ms", "CCommunications", "UploadDocument");

                return;

            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "UploadDocument", 29);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpXmlReadError);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "CCommunications", "UploadDocument", 30);
                BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
                return;
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "UploadDocument", 31);
                throw new CCoreException(e.InnerException, EErrorCodes.InterOpGeneralException);
            }
            finally
            {
                // The finally block runs on every exit, including rethrown exceptions, and drops
                // the reference to the file dialog field without disposing it.
                if (m_openFileDialog != null) { m_openFileDialog = null; }
            }
        }

        /// <summary>
        /// This is the interop call to upload a file to a calculator
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="itemId"></param>
        /// <param name="examSessionId"></param>
        /// <param name="maxFileSize"></param>
        /// <param name="fileData"></param>
        public void UploadDiagram(int documentId, string itemId, int examSessionId, string fileName, int maxFileSize, string fileData)
        {
            // There is no error handling here. Any exception from the documents service or from
            // buildReturnData propagates to the caller.
            var returnData = "";

            // The file data string is sent as its UTF-8 bytes, so the bytes stored are the encoded
            // text exactly as received from the script.
            returnData = m_documentsService.UploadDocument(documentId, itemId, examSessionId, fileName, maxFileSize, Encoding.UTF8.GetBytes(fileData));
            buildReturnData(returnData, "UploadDiagram");
        }

    }
}
