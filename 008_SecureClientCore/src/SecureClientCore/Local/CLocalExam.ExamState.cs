/*
 * Part of the local exam class that handles the exam's lifecycle state and the screens around it:
 * it rewrites the exam script and NDA/candidate XML for keycode suppression flags, checks PINs and
 * resume codes, and reads or stores the numeric exam state through m_data under m_keycode. State
 * changes arrive as XML holding an examState element, which is parsed, logged on failure and
 * turned into CCoreException. Paused and resumed exams hide and reshow attachments through a
 * shared flag. Lock mode and monitored-process mode are read from the same structure XML field,
 * which GetSecureClientLockMode clears, so reading IsMonitoredProcessExam afterwards yields false.
 * Uploaded item documents are written out to a freshly generated folder for download.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using SecureClientCore.Attachments;
using System.Xml.XPath;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Data.Services.MultipleKeycodes;
using SecureClientCore.Local.Enums;
using SecureClientCore.Local.Configuration;
using Surpass.Common.Errors;
using Surpass.Common.Hashing;
using SecureClientCore.Logging;
using SecureClientCore.MarkingPackageGen;
using SecureClientCore.Utility;

namespace SecureClientCore.Local
{
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        // produce xml without Intro, Last or Outro section
        void modifyExamScriptAtRunTime(BatteryKeycode keycode, ref string examScript)
        {
            // Only the first Section whose Priority is Normal is changed, because
            // XPathSelectElement returns the first match; any other sections pass through
            // untouched.
            XDocument doc = System.Xml.Linq.XDocument.Parse(examScript);
            XElement sectionNode = doc.XPathSelectElement("/ExamScript/Sections/Section[@Priority='Normal']");
            if (sectionNode != null)
            {
                if (keycode.SuppressIntroSection)
                {
                    XElement introElementNode = sectionNode.XPathSelectElement("./Intro");
                    if (introElementNode != null)
                    {
                        // Setting NoOfSlide to 1 shortens the intro rather than removing the Intro
                        // element.
                        introElementNode.SetAttributeValue("NoOfSlide", 1);
                    }
                }

                if (keycode.SuppressLastSection)
                {
                    IEnumerable<XElement> contentNodes = sectionNode.XPathSelectElements("./ScriptContent");
                    // The last ScriptContent is dropped only when at least two exist, so a section
                    // with a single content block keeps it.
                    if (null != sectionNode && contentNodes.Count() > 1)
                    {
                        XElement getLastElement = null;
                        contentNodes.LastOrDefault().Remove();
                        // The query is run again after the removal so it finds the element that is
                        // now last. For example, with three ScriptContent blocks the third is
                        // removed and the second becomes the target.
                        getLastElement = sectionNode.XPathSelectElements("./ScriptContent").LastOrDefault();

                        if (getLastElement != null)
                        {
                            // The navigation attributes are zeroed only where they already exist;
                            // none are added to an element that lacks them.
                            if (getLastElement.Attribute("ShowBack") != null)
                            {
                                getLastElement.SetAttributeValue("ShowBack", 0);
                            }
                            if (getLastElement.Attribute("ShowNext") != null)
                            {
                                getLastElement.SetAttributeValue("ShowNext", 0);
                            }
                            if (getLastElement.Attribute("ShowJump") != null)
                            {
                                getLastElement.SetAttributeValue("ShowJump", 0);
                            }
                        }
                    }
                }
            }

            // Outro removal is independent of the intro and last-section flags, but it still needs
            // the Normal section found above.
            if (sectionNode != null && keycode.SuppressOutroSection)
            {
                XElement outroNode = sectionNode.XPathSelectElement("./ExamEnd");
                if (outroNode != null)
                {
                    outroNode.Remove();
                }
            }
            // The caller's script string is replaced with the reserialized document, so its
            // formatting may differ from the input even when no flag is set.
            examScript = doc.ToString();
        }

        public void SetDeliveryPlatform(string keycode)
        {
            // The platform is stored against m_keycode, and the keycode argument does not take
            // part.
            m_data.SetExamDeliveryPlatform(m_keycode, getCurrentDeliveryPlatform());
        }

        public string ValidatePin(string pinNumber, out bool pinValid)
        {
            int prevExamState = m_data.GetExamState(m_keycode);
            // An empty stored state means no exam record for this keycode, so validation stops
            // with an exception before any lockout or PIN check.
            if (prevExamState == CStateManager.EmptyState)
            {
                throw new CCoreException(EErrorCodes.EmptyExamState);
            }

            // The lockout check runs before the PIN is compared, so while locked out even a
            // correct PIN is rejected and pinValid is false.
            if (BruteForcePrevention.IsLockedOut(SecureClientCore.Enums.AuthType.PIN))
            {
                pinValid = false;
                int lockedOutDuration = BruteForcePrevention.LockedOutDuration(SecureClientCore.Enums.AuthType.PIN);
                string logMessage = string.Format("Pin validation failed with secure client locked for {0} second as too many bad attempts have been detected on this machine", lockedOutDuration);
                SetupServerMessageLogsEvent(logMessage, EExamLogEventTypeArgs.Critical);

                // The message tells the candidate that the next lock will last twice as long; for
                // example, a 30-second lockout warns of a 60-second one.
                string errorMessage = string.Format("Secure client locked for {0} second as too many bad attempts have been detected on this machine, secure client would be locked again for {1} seconds, if another bad pin attempt is detected", lockedOutDuration, lockedOutDuration * 2);
                return m_helperMethods.BuildFullReturn(errorMessage, (int)StateReturnValue.FAIL_UNKNOWN);
            }

            // Each wrong PIN is recorded by BruteForcePrevention, which is what later triggers the
            // lockout branch above.
            pinValid = m_data.ValidatePin(m_keycode, pinNumber);
            if (pinValid == false)
            {
                //#LOGIN - login attempt for pin failed
                BruteForcePrevention.HandleFailedLogin(SecureClientCore.Enums.AuthType.PIN);


                string logMessage = string.Format("Pin validation failed with reason {0}", "Invalid Pin");
                SetupServerMessageLogsEvent(logMessage, EExamLogEventTypeArgs.Critical);

                return m_helperMethods.BuildFullReturn("Please enter a valid pin.", (int)StateReturnValue.VALIDATION_ERROR);
            }

            //#LOGIN - login attempt for pin success
            BruteForcePrevention.HandleSuccessfulLogin(SecureClientCore.Enums.AuthType.PIN);

            // The state logged here is the one read before this call, not the authenticating state
            // set below.
            string successOperation = String.Format("Pin validation successful with old exam state {0}", prevExamState);
            SetupServerMessageLogsEvent(successOperation, EExamLogEventTypeArgs.Critical);

            //set status to authenticating
            m_data.SetExamState(m_keycode, CStateManager.authenticating);

            //return current exam state
            return getCurrentStateInfo();
        }

        public string GetExamState(bool online = true)
        {
            // The state is read straight from storage on each call, so it reflects any earlier
            // UpdateExamState.
            int currentState = m_data.GetExamState(m_keycode);
            if (currentState == CStateManager.EmptyState)
            {
                throw new CCoreException(EErrorCodes.EmptyExamState);
            }

            string additionalOperation = string.Empty;
            if (online == false)
            {
                //We could show the below mesage when app state is exam offline
                additionalOperation = " Because : Exam Is disconnected from the server";
            }

            // The same value fills both examState and current. The offline note is appended after
            // the XML fragment, and the last argument tells BuildFullReturn whether the exam is
            // online.
            return m_helperMethods.BuildFullReturn(@"<examState>" + currentState + @"</examState>" + @"<current>" + currentState + @"</current>" + additionalOperation, (int)StateReturnValue.SUCCESS, online == true);
        }

        public void HideOpenedAttachmentsAfterExamPaused()
        {
            // The flag keeps repeated pause notifications from hiding the attachments again; it is
            // set on the calling thread before the deferred hide runs.
            if (m_isSetInBackAfterPaused == false)
            {
                m_isSetInBackAfterPaused = true;

                //create in a thread becasue it takes time to run
                CHelperMethods.RunFunctionInAMoment(() =>
                {
                    m_attachmentController.HideActiveAttachments();
                });
            }
        }

        public void ShowOpenedAttachmentsAfterExamResumed()
        {
            // Attachments are reshown only if a hide was recorded, so a resume without an earlier
            // pause does nothing.
            if (m_isSetInBackAfterPaused == true)
            {
                m_isSetInBackAfterPaused = false;
                //Show opened attachments when exam resumed
                //create in a thread becasue it takes time to run
                CHelperMethods.RunFunctionInAMoment(() =>
                {
                    // Only attachments that were not minimized are shown again, so ones the
                    // candidate minimized stay minimized.
                    m_attachmentController.ShowAllNotMinimizedAttachments();
                });

            }

        }

        public string ValidateResumeCode(string resumeCode, out bool resumeCodeValid)
        {
            int prevExamState = m_data.GetExamState(m_keycode);
            if (prevExamState == CStateManager.EmptyState)
            {
                throw new CCoreException(EErrorCodes.EmptyExamState);
            }

            DataSet examsDS;
            // The exam XML is taken from the first row of the first table; the MarkingDate
            // attribute of its Security element feeds the hash.
            m_data.GetExamsXml(m_keycode, out examsDS);

            string xmlData = (string)examsDS.Tables[0].Rows[0]["Xml"];

            XmlDocument examDoc = new XmlDocument();
            examDoc.LoadXml(xmlData);

            string pinNumber = m_data.GetExamPin(m_keycode);
            // DateTime.Parse uses the current culture, and taking .Date drops the time, so the
            // expected code depends only on the PIN and the calendar day.
            DateTime examDate = DateTime.Parse(examDoc.SelectSingleNode("//Security/@MarkingDate").InnerText);
            examDate = examDate.Date;

            // The code is valid only when it exactly matches the hash of the stored PIN and
            // marking date; the comparison is ordinal and case-sensitive.
            resumeCodeValid = m_resumeCodeHashGenerator.GenerateHash(pinNumber, examDate) == resumeCode;

            if (resumeCodeValid)
            {
                // A valid code returns the current state without changing it, unlike ValidatePin,
                // which moves the exam to authenticating.
                return getCurrentStateInfo(); //return current exam state
            }

            // The entered code is logged only when its length is between 1 and
            // ResumeCodeMaxLength; empty or longer input is logged as null.
            resumeCode = resumeCode.Length > 0 && resumeCode.Length <= ResumeCodeHashGenerator.ResumeCodeMaxLength ? resumeCode : null;

            string logMessage = string.Format("Invalid Resume Code {0}, Keycode: {1} ", resumeCode, m_keycode);
            SetupServerMessageLogsEvent(logMessage, EExamLogEventTypeArgs.Critical);

            return m_helperMethods.BuildFullReturn("Invalid Resume Code", (int)StateReturnValue.FAIL_UNKNOWN);
        }

        public bool ValidExamCurrentState(string resultData)
        {
            bool returnValue = false;
            XmlDocument doc = new XmlDocument();
            try
            {
                // Any exception raised in this try block, including the CCoreException thrown for
                // a missing examState or the final session state, is caught by the general handler
                // below, logged again and rethrown as a new InvalidDataFormat CCoreException.
                doc.LoadXml(resultData);
                XmlNode node = doc.SelectSingleNode("//examState");
                if (node == null)
                {
                    m_logger.LogCriticalError("Access Denied ==>  " + doc.OuterXml.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name,
                                                                               MethodBase.GetCurrentMethod().ReflectedType.Name, (int)ELogLineNumberLocations.LINE_000);
                    throw new CCoreException(EErrorCodes.InvalidDataFormat);
                }
                else
                {
                    int currentState = -1;
                    // If the text is not an integer, TryParse sets currentState to 0, not -1, so
                    // the -1 case is reached only when the element holds -1 itself.
                    int.TryParse(node.InnerText, out currentState);
                    switch (currentState)
                    {
                        case -1:
                            //User account not yet verified
                            //Process as normal
                            break;
                        case CStateManager.PreviewProvisioningFailedOnPreviewPopup:
                            //Preview Provisioning Failed
                            CCoreException coreException = new CCoreException(EErrorCodes.PreviewProvisioningFailed);
                            // A failed preview provisioning is reported through the progress
                            // callback rather than thrown, and the method goes on to return
                            // normally.
                            OnReportProgress(getReturnStringForError(coreException));
                            break;
                        case CStateManager.examSessionFinalState:
                            //Session timed out
                            throw new CCoreException(EErrorCodes.InvalidDataFormat);
                        default:
                            // returnValue starts and stays false in every branch shown, so callers
                            // learn of problems only through the exceptions and the progress
                            // report.
                            returnValue = false;
                            break;
                    }
                }
            }
            catch (XmlException xmlException)
            {
                m_logger.LogCriticalError(xmlException.Message, MethodBase.GetCurrentMethod().DeclaringType.Name,
                                                       MethodBase.GetCurrentMethod().ReflectedType.Name, (int)ELogLineNumberLocations.LINE_001);
                throw new CCoreException(xmlException.InnerException, EErrorCodes.InvalidDataFormat);
            }
            catch (Exception exception)
            {
                m_logger.LogCriticalError(exception.Message, MethodBase.GetCurrentMethod().DeclaringType.Name,
                                                       MethodBase.GetCurrentMethod().ReflectedType.Name, (int)ELogLineNumberLocations.LINE_002);
                throw new CCoreException(EErrorCodes.InvalidDataFormat);
            }
            return returnValue;
        }

        public void UpdateExamState(string resultData)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(resultData);
                XmlNode node = doc.SelectSingleNode("//examState");
                if (node == null)
                {
                    m_logger.LogCriticalError("Access Denied ==>  " + doc.OuterXml.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name,
                                                                                   MethodBase.GetCurrentMethod().ReflectedType.Name,
                                                                       (int)ELogLineNumberLocations.LINE_005);
                    throw new CCoreException(EErrorCodes.InvalidDataFormat);
                }
                else
                {
                    int currentState = -1;
                    // Non-numeric text becomes 0, which passes the switch and is stored as state
                    // 0; only an explicit -1 is rejected.
                    int.TryParse(node.InnerText, out currentState);
                    switch (currentState)
                    {
                        case -1:
                            m_logger.LogCriticalError("Update Exam State failed ==>  " + doc.OuterXml.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name,
                                                                                   MethodBase.GetCurrentMethod().ReflectedType.Name,
                                                                       (int)ELogLineNumberLocations.LINE_007);
                            throw new CCoreException(EErrorCodes.InvalidDataFormat);
                        default:
                            // Any other integer is stored as received, with no check against the
                            // known states.
                            m_data.SetExamState(m_keycode, currentState);
                            break;
                    }
                }
            }
            catch (XmlException xmlException)
            {
                m_logger.LogCriticalError(xmlException.Message, MethodBase.GetCurrentMethod().DeclaringType.Name,
                                                       MethodBase.GetCurrentMethod().ReflectedType.Name,
                                                       (int)ELogLineNumberLocations.LINE_008);
                throw new CCoreException(xmlException.InnerException, EErrorCodes.InvalidDataFormat);
            }
            catch (Exception exception)
            {
                m_logger.LogCriticalError(exception.Message, MethodBase.GetCurrentMethod().DeclaringType.Name,
                                                       MethodBase.GetCurrentMethod().ReflectedType.Name,
                                                       (int)ELogLineNumberLocations.LINE_009);
                throw new CCoreException(EErrorCodes.InvalidDataFormat);
            }
        }

        public void UpdateExamTimingData(string keycode, string resultData)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(resultData);
                // The keycode argument is passed on rather than m_keycode, so timing data can
                // target a keycode other than the one this instance holds.
                TimeExtensionManager.ProcessExamTimingData(keycode, doc);
            }
            catch (XmlException xmlException)
            {
                m_logger.LogCriticalError(xmlException.Message, MethodBase.GetCurrentMethod().DeclaringType.Name,
                                                       MethodBase.GetCurrentMethod().ReflectedType.Name, (int)ELogLineNumberLocations.LINE_010);
                // Both parse failures and errors raised while processing the timing data surface
                // as MalformedXmlDocument.
                throw new CCoreException(xmlException.InnerException, EErrorCodes.MalformedXmlDocument);
            }
            catch (Exception exception)
            {
                m_logger.LogCriticalError(exception.Message, MethodBase.GetCurrentMethod().DeclaringType.Name,
                                                       MethodBase.GetCurrentMethod().ReflectedType.Name, (int)ELogLineNumberLocations.LINE_011);
                throw new CCoreException(EErrorCodes.MalformedXmlDocument);
            }
        }
        public string UpdateXmlWithSuppressScreenData(XmlDocument xmlDoc, bool suppressCandidateDetails, bool suppressNDA)
        {
            if (suppressNDA)
            {
                // Only the first matching element anywhere in the document is replaced, and a
                // document without one is left unchanged.
                XmlNode ndaNode = xmlDoc.SelectSingleNode("//AuthorisedConfidentialityUndertakingMessage");

                if (ndaNode != null)
                {
                    ndaNode.InnerText = "<![CDATA[<Html xmlns=\"http://www.assessment.example/Schema/Qti/Local\" Rtl=\"false\"><Div>Empty NDA Text</Div></Html>]]>";
                }
            }

            if (suppressCandidateDetails)
            {
                XmlNode userNodeText = xmlDoc.SelectSingleNode("//User");
                if (userNodeText != null)
                {
                    // Candidate details are not removed; the User element is only flagged with a
                    // SuppressCandidateDetails attribute for whatever renders it.
                    userNodeText.AppendNewAttribute("SuppressCandidateDetails", "true");
                }
            }
            // The same XmlDocument the caller passed in is modified in place, and its serialized
            // form is returned as well.
            return xmlDoc.OuterXml;
        }

        public bool GetSecureClientLockMode()
        {
            bool isLocked = false;
            // When the dynamic XML setting is present, lock mode comes from the structure XML;
            // otherwise it comes from the Lock command-line value, where only 1 means locked.
            if (ConfigurationManager.AppSettings.AllKeys.Contains(CSettings.keyUseDynamicXMLFile))
            {
                string xmlStr = m_SecureClientStructureXMl;
                if (xmlStr != null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlStr);
                    XmlNode node = doc.SelectSingleNode("//examFormat");
                    if (node != null)
                        isLocked = node.InnerText == "sealed";
                    XmlNode userNode = doc.SelectSingleNode("//user");
                    // A sealed user element forces lock mode on, whatever examFormat held.
                    if (userNode != null && userNode.InnerText == "sealed")
                        isLocked = true;
                }
                // The field is cleared even when it was already null, so a second call returns
                // false in this mode, and IsMonitoredProcessExam also sees null afterwards.
                m_SecureClientStructureXMl = null; //reset once SC has read its contents
            }
            else
            {
                isLocked = CommandLineArgsWrapper.getInstance.commandLineArgs.Lock == 1;
            }
            return isLocked;
        }

        public bool IsMonitoredProcessExam
        {
            get
            {
                bool isMonitoredExamFormat = false;
                // Reading this property does not clear the structure XML, so it can be read any
                // number of times before GetSecureClientLockMode.
                if (ConfigurationManager.AppSettings.AllKeys.Contains(CSettings.keyUseDynamicXMLFile))
                {
                    string xmlStr = m_SecureClientStructureXMl;
                    if (xmlStr != null)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(xmlStr);
                        XmlNode node = doc.SelectSingleNode("//monitoredProcessExam");
                        if (node != null)
                            isMonitoredExamFormat = node.InnerText == "true";
                    }
                }
                else
                {
                    //No monitored configurations for Assisted mode.
                    isMonitoredExamFormat = false;
                }

                return isMonitoredExamFormat;
            }
        }

        public int UploadDirtyResponses
        {
            get { return m_uploadDirtyResponses; }
            set { m_uploadDirtyResponses = value; }
        }

        public string GetDownloadAssetPath(string itemId, int examSessionId, int docId)
        {
            string retVal = "";
            try
            {
                //If an invalid docId is passed, take the previously downloaded docId for this session.
                docId = ResolveDocumentIdForAsset(docId, itemId, examSessionId);

                byte[] pData = null;
                int numDocItems = 0;
                // numDocItems stays 0 if the query finds nothing, which leads to the
                // validation-error branch.
                m_data.GetNumberofUploadedItems(docId, itemId, examSessionId, out numDocItems);

                if (numDocItems > 0)
                {
                    // Document bytes are written out only when the read returns
                    // CDataStorage.strSuccess; any other result becomes FAIL_UNKNOWN with an empty
                    // message.
                    if (m_data.GetUploadedDocument(itemId, examSessionId, docId, ref pData) == CDataStorage.strSuccess)
                    {
                        string relativePath = GenerateRandomPath();
                        // The path is joined by plain string concatenation, so m_ItemsRoot and the
                        // generated relative path must end with a separator for the file to land
                        // inside the new folder.
                        string absolutePath = m_ItemsRoot + relativePath;
                        m_storage.CreateDirectoryWithLogging(absolutePath);
                        string filename = absolutePath + itemId + ".xml";
                        // WriteAllBytes overwrites a file of the same name, and each call writes
                        // into a newly generated folder.
                        File.WriteAllBytes(filename, pData);
                        retVal = m_helperMethods.BuildSuccessfulResult("<filename>" + filename + "</filename>");
                    }
                    else
                    {
                        retVal = m_helperMethods.BuildFullReturn("", (int)StateReturnValue.FAIL_UNKNOWN);
                    }
                }
                else
                {
                    //Special case: it is legal for a spreadsheet to be empty, but there is still a record in the DB.
                    retVal = m_helperMethods.BuildFullReturn("", (int)StateReturnValue.VALIDATION_ERROR);
                }
            }
            catch (Exception exception)
            {
                // Every failure in the lookup, folder creation or file write ends here and is
                // returned as EXCEPTION_ERROR instead of being thrown.
                Logger.GetInstance().LogException(exception, MethodBase.GetCurrentMethod().DeclaringType.Name
                    , System.Reflection.MethodBase.GetCurrentMethod().Name, (int)ELogLineNumberLocations.LINE_015);
                retVal = m_helperMethods.BuildFullReturn("Assessment Software Error 146: Bad Data.", (int)StateReturnValue.EXCEPTION_ERROR);
            }

            return retVal;
        }
    }
}
