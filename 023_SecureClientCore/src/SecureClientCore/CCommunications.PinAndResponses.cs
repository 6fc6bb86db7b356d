using System;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using System.Web;

using SecureClientCore.Sync;
using SecureClientCore.Web;
using SecureClientCore.Local;
using System.Xml.Serialization;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Utility;
using System.Linq.Expressions;
using SecureClientCore.Logging;
using Surpass.Common.Model;
using SecureClientCore.Model;
using SecureClientCore.Local.Models;
using SecureClientCore.Local.Enums;
using Surpass.BusinessLogic.QuestionPicker.Framework;
using Surpass.Common.Hashing;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications
    {
        public void GetMarkSchemeDocumentForItem(string itemId, int itemVersion)
        {
            try
            {
                String xmlResult = "";
                XmlNode vdom;
                String docNodeId, item3SyncId, docVersion;

                if (!m_connection.IsConnected)
                    throw new CCoreException(EErrorCodes.ERR_NO_CONNECTION);

                xmlResult = m_assessmentServiceWeb.getMarkSchemeDocumentForItem(m_localExam.CandidateToken, itemId, itemVersion);

                if (xmlResult.StartsWith("<body"))
                {
                    XmlDocument domResult = new XmlDocument();
                    domResult.LoadXml(xmlResult);

                    vdom = domResult.SelectSingleNode("body");

                    if (vdom.Attributes["locale"].Value != "en-GB")
                    {
                        vdom.Attributes["locale"].Value = "en-GB";

                        String url = "";
                        if (ConstantsFactory.GetConstants().CONTENT_URL.Contains("http"))
                            url = ConstantsFactory.GetConstants().CONTENT_URL;
                        else
                            url = ConstantsFactory.GetConstants().SERVER_ROOT + ConstantsFactory.GetConstants().CONTENT_URL;

                        item3SyncId = vdom.SelectSingleNode("item3SyncId").InnerText;
                        docNodeId = vdom.SelectSingleNode("docNodeId").InnerText;
                        docVersion = vdom.SelectSingleNode("docVersion").InnerText;
                        url += "?item=" + item3SyncId;
                        url += "&tkn=" + m_localExam.CandidateToken;
                        url += "&doc=" + docNodeId;
                        url += "&ver=" + docVersion;
                        url += "&f=load";

                        vdom.SelectSingleNode("docSrc").InnerText = url;

                        xmlResult = domResult.OuterXml;
                    }
                }

                buildReturnData(xmlResult, "document");
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "GetMarkSchemeDocumentForItem", "xmlParsingErrors", (int)EErrorCodes.ERR_PROCESSING_XML);
                throw new CCoreException(e.InnerException, EErrorCodes.ERR_FAILED);
            }
            catch (CCoreException ce)
            {
                Logger.GetInstance().LogCriticalError(ce.Message, "GetMarkSchemeDocumentForItem", "xmlParsingErrors", (int)EErrorCodes.ERR_CCORE);
                BuildReturnDataOnError(m_helper.BuildFullReturn(ce.Message, ce.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "GetMarkSchemeDocumentForItem", "xmlParsingErrors", (int)EErrorCodes.ERR_UNKNOWN);
                throw new CCoreException(ex.InnerException, EErrorCodes.ERR_FAILED);
            }
        }

        /// <summary>
        /// Validate the pin for starting an assessment
        /// The return data if the validation fails is in the form
        /// fault->faultstring: A descriptive message
        /// faultdes
        ///     ErrorCode: faultcode
        ///     Severity: severity
        ///     ModuleName: module
        /// </summary>
        /// <param name="pinNumber">The pin number to validate</param>
        public void ValidatePin(String pinNumber)
        {
            validatePin(pinNumber);
        }

        /// <summary>
        /// Validate the pin for starting an assessment synchronously
        /// The return data if the validation fails is in the form
        /// fault->faultstring: A descriptive message
        /// faultdes
        ///     ErrorCode: faultcode
        ///     Severity: severity
        ///     ModuleName: module
        /// </summary>
        /// <param name="pinNumber">The pin number to validate</param>
        /// <returns>The data object returned form the server.</returns>
        public String ValidatePinSync(String pinNumber)
        {
            try
            {
                return validatePin(pinNumber);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "ValidatePinSync", "CCoreExceptionErrors", (int)EErrorCodes.ERR_CCORE);
                return BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
        }

        private String validatePin(String pinNumber)
        {
            try
            {
                bool pinValid = false;
                String validationResult = m_localExam.ValidatePin(pinNumber, out pinValid);
                return buildReturnData(validationResult, "document");
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "validatePin", "xmlParsingErrors", (int)EErrorCodes.ERR_PROCESSING_XML);
                throw new CCoreException(e.InnerException, EErrorCodes.ERR_FAILED);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "validatePin", "xmlParsingErrors", (int)EErrorCodes.ERR_CCORE);
                return BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "validatePin", "xmlParsingErrors", (int)EErrorCodes.ERR_UNKNOWN);
                throw new CCoreException(ex.InnerException, EErrorCodes.ERR_FAILED);
            }
        }

        /// <summary>
        /// Validate the resume code for resuming an assessment
        /// The return data if the validation fails is in the form
        /// fault->faultstring: A descriptive message
        /// faultdes
        ///     ErrorCode: faultcode
        ///     Severity: severity
        ///     ModuleName: module
        /// </summary>
        /// <param name="resumeCode">The resume code to validate</param>
        public void ValidateResumeCode(String resumeCode)
        {
            validateResumeCode(resumeCode);
        }

        /// <summary>
        /// Validate the resume code for resuming an assessment synchronously
        /// The return data if the validation fails is in the form
        /// fault->faultstring: A descriptive message
        /// faultdes
        ///     ErrorCode: faultcode
        ///     Severity: severity
        ///     ModuleName: module
        /// </summary>
        /// <param name="resumeCode">The resume code to validate</param>
        /// <returns>The data object returned form the server.</returns>
        public String ValidateResumeCodeSync(String resumeCode)
        {
            try
            {
                return validateResumeCode(resumeCode);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "ValidateResumeCodeSync", "CCoreExceptionErrors", (int)EErrorCodes.ERR_CCORE);
                return m_helper.BuildFullReturn(e.Message, e.ErrorCode);
            }
        }

        public bool ValidateResumeCodeHtmlDelivery(String resumeCode)
        {
            bool resumeCodeValid = false;
            m_localExam.ValidateResumeCode(resumeCode, out resumeCodeValid);
            return resumeCodeValid;
        }

        private String validateResumeCode(String resumeCode)
        {
            try
            {
                bool resumeCodeValid = false;
                String validationResult = m_localExam.ValidateResumeCode(resumeCode, out resumeCodeValid);
                return buildReturnData(validationResult, "document");
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "validateResumeCode", "xmlParsingErrors", (int)EErrorCodes.ERR_PROCESSING_XML);
                throw new CCoreException(e.InnerException, EErrorCodes.ERR_FAILED);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "validateResumeCode", "xmlParsingErrors", (int)EErrorCodes.ERR_CCORE);
                return BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "validateResumeCode", "xmlParsingErrors", (int)EErrorCodes.ERR_UNKNOWN);
                throw new CCoreException(ex.InnerException, EErrorCodes.ERR_FAILED);
            }
        }

        /// <summary>
        /// There is a new User navigprion and persistance strutuer that willl be used
        /// in future there should be only one 
        /// </summary>
        /// <param name="userNavigationAndItemXml"></param>
        /// <returns></returns>
        public string SetExamUserNavigationAndItemResponsesSync(string userNavigationAndItemXml)
        {      
            return SetExamUserNavigationAndItemResponsesBase(userNavigationAndItemXml);
        }



        /// <summary>
        /// There is a new User navigprion and persistance strutuer that willl be used
        /// in future there should be only one 
        /// </summary>
        /// <param name="userNavigationAndItemXml"></param>
        public void SetExamUserNavigationAndItemResponses(string userNavigationAndItemXml)
        {
            SetExamUserNavigationAndItemResponsesBase(userNavigationAndItemXml);
          
        }


        public string SetExamUserNavigationAndItemResponsesBase(string userNavigationAndItemXml)
        {
            try
            {
                lock (m_flexThreadLocker)
                {
                    String processMonitoringXml = string.Empty;
                    if (m_processMontoringClass != null)
                    {
                        processMonitoringXml = m_processMontoringClass.GetProcessMonitorXml();
                    }
                    m_localExam.SetExamUserNavigationAndItemResponses(userNavigationAndItemXml, processMonitoringXml);
                }
                return buildReturnData(m_helper.BuildSuccessfulResult("Set successful"), "result");
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "SetUserNavigationAndItemResponses", "xmlParsingErrors", (int)EErrorCodes.ERR_PROCESSING_XML);
                buildReturnDataOnErrorForAdminConsole(m_helper.BuildFullReturn(e.Message, (int)EErrorCodes.ERR_PROCESSING_XML));
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "SetUserNavigationAndItemResponses", "xmlParsingErrors", e.ErrorCode);
                buildReturnDataOnErrorForAdminConsole(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "SetUserNavigationAndItemResponses", "xmlParsingErrors", (int)EErrorCodes.ERR_UNKNOWN);
                buildReturnDataOnErrorForAdminConsole(m_helper.BuildFullReturn(ex.Message, (int)EErrorCodes.ERR_PROCESSING_XML));
            }
            return null;
        }

        /// <summary>
        /// Sync Secure Local Logs into the central server
        /// </summary>
        /// <param name="dataXml">XMLDAta: Log entries / event</param>
        public string SyncSecureLocalLogsintoSecureAsessCentralserverSync(string dataXml)
        {
            string szReturn = string.Empty;
            if (!string.IsNullOrEmpty(dataXml))
            {
                lock (m_flexThreadLocker)
                {
                    try
                    {
                        szReturn = m_helper.BuildSuccessfulResult("Response logged successfully.");

                        var logsData = XmlHelper.DeserializeXml<CandidateInteractionLogsStorage>(dataXml);
                        if (logsData.LogEntries != null)
                        {                          
                            szReturn = PerformOperationInTransaction(() =>
                            {
                                using (var normalEventLoggingPersistor = new NormalEventLoggingPersistorFactory().NormalEventLoggingPersistor())
                                {
                                    normalEventLoggingPersistor.StoreLogsIntoDB(logsData);
                                }
                            });

                            foreach (var item in logsData.LogEntries)
                            {
                                if (item.ExamLogEventType == Convert.ToInt32(EExamLogEventTypeArgs.ExamComplete))
                                {
                                    m_isServerCommunicationThreadRunning = true;
                                    AsynchronousResponseUpload();
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance().LogCriticalError(ex.Message, "SyncSecureLocalLogsintoSecureAsessCentralserverSync", "xmlParsingErrors", (int)EErrorCodes.ERR_UNKNOWN);
                        szReturn = m_helper.BuildFullReturn(ex.Message, (int)EErrorCodes.ERR_UNKNOWN);
                    }
                }
            }
            return szReturn;
        }

        /// <summary>
        /// Method to log user actvity into local logs queue.
        /// This Method Logs following user actvties
        /// 1) Time on page
        /// 2) Click Details
        /// 3) Keyboard Click,
        /// 4) Item Viewing / Section
        /// 5) Audio Video ( Problem )
        /// 6) MouseHover.
        /// </summary>
        /// <param name="responseArgs">XMLDAta</param>
        public void SetCandidateUIEventInLogs(string responseArgs)
        {
            PerformOperationInTransaction(() =>
            {
                buildReturnDataOnInternallyRaisedEvents(responseArgs);
            });
        }

        /// <summary>
        /// Method to log user actvity into local logs queue.
        /// This Method Logs following user actvties
        /// 1) Time on page
        /// 2) Click Details
        /// 3) Keyboard Click,
        /// 4) Item Viewing / Section
        /// 5) Audio Video ( Problem )
        /// 6) MouseHover.
        /// </summary>
        /// <param name="itemId">The item the event belongs to</param>
        /// <param name="dataXml">XMLDAta</param>
        /// <param name="eventType">The type of the logged event</param>
        public void SetCandidateUIEventInLogs(string itemId, string dataXml, EExamLogEventTypeArgs eventType)
        {
            PerformOperationInTransaction(() =>
            {
                LogCandidateUIInteractionActivity(itemId, dataXml, eventType);
            });
        }

        public void ShowAdminConsole() {
            try {
                SwitchToAdminDriver();
                buildReturnData("Admin console shown", "ShowAdminConsole");
            }
            // An error has occurred so we return it with an error code
            catch (CCoreException e) {
                Logger.GetInstance().LogException(e, "ShowAdminConsole", "adminConsole", (int)EErrorCodes.ERR_CCORE);
                BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            } // We have an unknown error so it doesn't have an error code
            catch (Exception e) {
                Logger.GetInstance().LogCriticalError(e.Message, "ShowAdminConsole", "adminConsole", (int)EErrorCodes.ERR_UNKNOWN);
                throw new CCoreException(e.InnerException, EErrorCodes.ERR_FAILED);
            }
        }

        /// <summary>
        /// The keycode can only be set in the CS
        /// </summary>
        /// <param name="keyCode"></param>
        public void SetKeyCode(String keyCode) {
            if (keyCode == "") {
                return;
            }
            string returnKeyCode = "Key Code set to " + keyCode + ".";
            buildReturnData(returnKeyCode, "keycode");
        }

        /// <summary>
        /// Show the CS_StyleProfileReport {a:\CS_ReportXMLDocument.xml}
        /// </summary>
        /// <param name="url">the full path to the xml for Report</param>
        public void ShowStyleProfileReport(String url) {
            Url uri = new Url(ConstantsFactory.GetConstants().SERVER_ROOT + "/StyleProfileReport.aspx?xml=" + url);
            ICommandLineArgs commandLineArgs = m_commandLineArgs;

            if (commandLineArgs != null) {
                DisplayAndPrint displayOption = m_commandLineArgs.DisplayAndPrint;

                if (displayOption != DisplayAndPrint.NotSet) {
                    uri.Parameters.Add("display", "print");

                    switch (m_commandLineArgs.DisplayAndPrint) {
                        case DisplayAndPrint.DisplayAndPrint:
                            uri.Parameters["report"] = "true";
                            uri.Parameters["display"] = "true";
                            uri.Parameters["print"] = "true";
                            break;
                        case DisplayAndPrint.ReportOnly:
                            uri.Parameters["report"] = "true";
                            uri.Parameters["display"] = "false";
                            uri.Parameters["print"] = "false";
                            break;
                        case DisplayAndPrint.PrintOnly:
                            uri.Parameters["report"] = "true";
                            uri.Parameters["display"] = "false";
                            uri.Parameters["print"] = "true";
                            break;
                    }
                }
            }

            // pass the sync call through to access the client UI layer.
            RequestSecureClientScoreReportWindow(false, uri.ToString(), url);
        }

        /// <summary>
        /// We need to provide an sync way of getting the next question
        /// Currently the get not sync is actually sunc
        /// </summary>
        /// <param name="sectionId"></param>
        /// <param name="currentQuestion"></param>
        public void GetNextQuestion(int sectionId, string currentQuestion)
        {
            GetNextQuestionBase(sectionId, currentQuestion);
        }

        /// <summary>
        /// We need to provide an sync way of getting the next question
        /// Currently the get not sync is actually sunc
        /// </summary>
        /// <param name="sectionId"></param>
        /// <param name="currentQuestion"></param>
        /// <returns></returns>
        public string GetNextQuestionSync(int sectionId, string currentQuestion)
        {
            try {
                var result = XDocument.Parse(GetNextQuestionBase(sectionId, currentQuestion));
                var cq = new CQuestionItem();
                var empty = result.Descendants("NextItem").FirstOrDefault(item => !item.HasElements && item.Value.Length > 0);
                if (empty != null) {
                    cq.addQuestionItem(empty.Value, 0, null, 0, null);
                }
                else {
                    cq.returnCode = 1;
                }

                return string.Format("<result><returnCode>{0}</returnCode><returnArgs>{1}</returnArgs></result>", 0, cq.ToXML());
            }
            catch (CCoreException e) {
                Logger.GetInstance().LogException(e, "GetNextQuestionSync", "CCoreExceptionErrors", (int)EErrorCodes.ERR_CCORE);
                return BuildReturnDataOnError(m_helper.BuildFullReturn(e.Message, e.ErrorCode));
            }
        }

        public virtual String GetNextQuestionBase(int sectionId, string currentQuestion)
        {
            Logger.GetInstance().LogDebugEvent("Getting the next question", "GetNextQuestionBase", "questionpicker", (int)EErrorCodes.ERR_DETAILED_LOG);

            try
            {
                Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces.IExamSection examSection;
                String question, returnData;
                var userResponses = LocalExam.GetCandidateResponses(sectionId);

                examSection = LocalExam.GetExamSection(sectionId);

                question = m_questionPickerAdapterFactory.QuestionPickerAdapter(examSection).GetNextQuestion(currentQuestion, userResponses);
                returnData = buildReturnData(question, "questionxml");

                return returnData;
            }
            // An error has occurred so we return it with an error code
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "GetNextQuestionBase", "questionpicker", (int)EErrorCodes.ERR_DETAILED_LOG);
                return buildReturnData(m_helper.BuildFullReturn(e.Message, e.ErrorCode), "questionxml");
            }
            // We have an unknown error so it doesn't have an error code
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "GetNextQuestionBase", "questionpicker", (int)EErrorCodes.ERR_UNKNOWN);
                throw new CCoreException(e.InnerException, EErrorCodes.ERR_FAILED);
            }
        }

        public void GetItemResponse(string itemId, int itemVersion, string hash)
        {
            string returnData = getItemResponse(itemId, itemVersion, hash);
            buildReturnData(returnData, "itemresponse");
        }

        public String GetItemResponseSync(string itemId, int itemVersion, string hash)
        {
            try
            {
                var returnData = getItemResponse(itemId, itemVersion, hash);
                var domResult = new XmlDocument();
                domResult.LoadXml(returnData);

                if (ConstantsFactory.GetConstants().ENCRYPT_FLEX_CALLS)
                {
                    returnData = this.m_standardEncryption.Decrypt(domResult.GetElementsByTagName("itemresponse")[0].ChildNodes[0].InnerText);
                }
                return buildReturnData(returnData, "itemresponse");
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "GetItemResponseSync", "itemView", (int)EErrorCodes.ERR_DETAILED_LOG);
                return m_helper.BuildFullReturn(e.Message, e.ErrorCode);
            }
        }
    }
}
