using SecureClientCore.Utility;
using System;
using SecureClientCore.AssessmentService;
using SecureClientCore.Logging;

namespace SecureClientCore.Data
{
    public class FileAttachStructureProvider : IFileAttachStructureProvider
    {
        private readonly IData _localData;

        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        public FileAttachStructureProvider(IData localData)
        {
            _localData = localData;
        }

        public string GetFileAttachStructure(bool isHtmlResilience, string token, string examInstanceId, string keyCode)
        {
            int id = int.Parse(examInstanceId);

            if (!isHtmlResilience)
            {
                return GetFileAttachItemsDataFromAssessmentService(token, id);
            }

            return _localData.GetFilesListXml(keyCode);
        }

        /// <summary>
        /// Gets file attach data from the assessment service.  Throws up a CCoreException if anything goes wrong.
        /// </summary>
        /// <returns></returns>
        private string GetFileAttachItemsDataFromAssessmentService(string token, int examInstanceId)
        {
            try
            {
                string url = ConstantsFactory.GetConstants().SERVER_ROOT + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL;

                AssessmentService.AssessmentService assessmentServiceProxy = new AssessmentService.AssessmentService();

                assessmentServiceProxy.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_TIMEOUT;
                assessmentServiceProxy.Url = url;
                assessmentServiceProxy.Proxy = CConnection.GetInstance().BuildProxy(url);

                Logger.GetInstance().LogDebugEvent("Has no connection, will not be able to connect to SOCP.", "ClientRegistration.cs", "Srp", 220);

                if (!CConnection.GetInstance().IsInternetConnected())
                {
                    throw new CCoreException(EErrorCodes.ERR_NO_CONNECTION);
                }

                string retString = null;

                for (int i = 0; i <= ConstantsFactory.GetConstants().CONNECTION_ATTEMPTS; i++)
                {
                    try
                    {
                        retString = assessmentServiceProxy.GetFileAttachItemsData(token, examInstanceId);
                        break;
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance().LogException(ex, "ClientRegistration.cs", "Srp", 759);
                        System.Threading.Thread.Sleep(ConstantsFactory.GetConstants().CONNECTION_ATTEMPTS_WAIT_TIME * i);
                    }
                }

                if (string.IsNullOrEmpty(retString) || !retString.StartsWith("{"))
                {
                    Logger.GetInstance().LogCriticalError("Invalid Session Instance ID.", "ClientRegistration.cs", "Srp", 286);
                    throw new CCoreException("Invalid Session Instance ID.", EErrorCodes.ERR_NO_CONNECTION);
                }
                else
                {
                    return retString;
                }
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "ClientRegistration.cs", "Srp", 215);
                throw new CCoreException(EErrorCodes.ERR_FAILED);
            }
        }
    }
}
