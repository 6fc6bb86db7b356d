/*
 * Returns an exam's file-attachment structure as an XML string, taken either from local data by
 * key code (HTML resilience mode) or from the remote assessment service. The remote path builds a
 * service client from shared constants and proxy settings and refuses to run while offline. It
 * retries the call and accepts only a reply that begins with <FilesInfo.
 */
using System;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using SecureClientCore.AssessmentService;

namespace SecureClientCore.Data
{
    public class FileAttachStructureProvider : IFileAttachStructureProvider
    {
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        private readonly IData _localData;

        public FileAttachStructureProvider(IData localData)
        {
            _localData = localData;
        }

        public string GetFileAttachStructure(bool isHtmlResilience, string token, string examInstanceId, string keyCode)
        {
            // Parsed before the branch, so a non-numeric examInstanceId throws FormatException
            // even on the local path, which does not use it.
            var parsedExamInstanceId = int.Parse(examInstanceId);

            var result = isHtmlResilience == false
                ? GetFileAttachStructureFromAssessmentService(token, parsedExamInstanceId)
                : _localData.GetFilesListXml(keyCode);

            return result;
        }

        private string GetFileAttachStructureFromAssessmentService(string token, int examInstanceId)
        {
            try
            {
                var url = ConstantsFactory.GetConstants().SERVER_ROOT +
                          ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL;

                var assessmentService = new AssessmentService.AssessmentService
                {
                    Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_TIMEOUT,
                    Url = url,
                    Proxy = CConnection.GetInstance().BuildProxy(url)
                };

                Logger.GetInstance().LogDebugEvent("Offline! GetFileAttachStructure is not available.",
                    "FileAttachStructureProvider", "GetFileAttachStructure", 0x68);

                if (CConnection.GetInstance().IsInternetConnected() == false)
                {
                    throw new CCoreException(EErrorCodes.ERROR_WEBSERVICE);
                }

                string resultString = null;

                // Makes up to 11 calls (i from 0 to 10). A failure at attempt i sleeps 93*i ms, so
                // the first retry is immediate and the last wait is 930 ms. If every attempt
                // throws, resultString stays null.
                for (var i = 0; i <= 10; i += 1)
                {
                    try
                    {
                        resultString = assessmentService.GetFileAttachItemsData(token, examInstanceId);
                        break;
                    }
                    catch (Exception exception)
                    {
                        Logger.GetInstance().LogException(exception, "FileAttachStructureProvider", "GetFileAttachStructure", 0x7B);

                        System.Threading.Thread.Sleep(93 * i);
                    }
                }

                // Rejects a null or empty reply and any reply not starting with <FilesInfo. The
                // prefix check uses a culture-sensitive comparison.
                if (string.IsNullOrEmpty(resultString)
                 || resultString.StartsWith("<FilesInfo") == false)
                {
                    Logger.GetInstance().LogCriticalError("FileAttachStructureProvider WEBSERVICE ERROR.",
                        "FileAttachStructureProvider", "GetFileAttachStructure", 0x1AF);

                    throw new CCoreException("FileAttachStructureProvider WEBSERVICE ERROR.", EErrorCodes.ERROR_WEBSERVICE);
                }

                return resultString;
            }
            catch (Exception exception)
            {
                // Every failure in this method, including the offline and bad-reply
                // CCoreExceptions thrown above, is logged and replaced by a CCoreException with
                // ERROR_OTHER. Callers therefore never see ERROR_WEBSERVICE from here.
                Logger.GetInstance().LogCriticalError(exception.Message,
                    "FileAttachStructureProvider", "GetFileAttachStructure", 0x55);

                throw new CCoreException(EErrorCodes.ERROR_OTHER);
            }
        }
    }
}
