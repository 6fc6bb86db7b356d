/*
 * Administers a local exam store. User credentials are encrypted with a fixed local key before
 * they reach the data layer. Exams can be deleted from disk and database, and their PINs, states
 * and durations changed. Results reports are built by decrypting each exam's structure, re-marking
 * it and assembling XML. Exam folders can be mirrored to a removable drive, optionally wiping it
 * first, with progress and errors raised through two events. Most public methods log a failure and
 * rethrow it as a CCoreException carrying a method-specific code. The data layer given to the
 * constructor is disposed along with this object.
 */
namespace SecureClientCore.Local
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using SecureClient.Common;
    using SecureClientCore.Data;
    using SecureClientCore.Logging;
    using SecureClientCore.Utility;
    using Surpass.BusinessLogic.Marking.ExamMarking;
    using Surpass.Common.Encryption.FenreLia;
    using USBMemoryStickDetector;

    /// <summary>
    /// Core business logic class which the interface classes will use to perform most of there business logic.
    /// </summary>
    public sealed partial class CLocalAdmin : ICLocalAdmin, IDisposable
    {
        public delegate void reportProgressHandler(string returnData);
        public delegate void reporrErrorHandler(string returnData);
        private readonly IHelperMethods m_helperMethods;
        private readonly IData m_Data;
        private readonly IExamMarkerController m_marker;
        /// <summary>
        /// Obtained from a singleton at field initialisation, so every instance shares the same
        /// marking reader.
        /// </summary>
        private readonly IExamMarkingReader m_ExamReader = ExamMarkingReader.GetInstance();
        private readonly string m_UnitAttributeName;
        private readonly string m_LearningOutcomeAttributeName;
        /// <summary>
        /// One encryption instance serves both the user credentials and the encrypted local-data
        /// segment of exam structures.
        /// </summary>
        private readonly Encryption m_encryption = new Encryption();
        /// <summary>
        /// Start and end markers around the encrypted segment inside a structure string;
        /// decryptLocalData and getLocalDataNode find them with IndexOf, so only the first
        /// occurrence of each counts.
        /// </summary>
        private readonly string m_LocalDataStartNode = "<insideXML>";
        private readonly string m_LocalDataEndNode = "</insideXML>";
        /// <summary>
        /// Braces are doubled because the string goes through AppendFormat; placeholder 0 receives
        /// the total, 1 the current count and 2 the phase label.
        /// </summary>
        private readonly string m_ProgressStringTemplate = "{{\"ProgressDescription\":\"Exported Main pupil and centre details (no marks)\",\"Total\":0,\"Current\":0,\"ExportPercent\":{0},\"DisplayPercent\":{1},\"Attempts\":\"{2}\"}}";
        /// <summary>
        /// The same key is used for every Encrypt and Decrypt call here; changing it leaves
        /// previously stored users and structures unreadable by this class.
        /// </summary>
        private readonly string m_EncryptionPasswordForLocalData = "primropath";
        /// <summary>
        /// Static and public, so replacing it affects every instance; the constructor reads it, so
        /// any replacement must happen before construction.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        public CLocalAdmin(
            IExamMarkerController markerController,
            IHelperMethods helperMethods,
            IData data)
        {
            this.m_marker = markerController;
            // Both reporting constants are read once here and then fixed for the lifetime of the
            // instance.
            this.m_UnitAttributeName = ConstantsFactory.GetConstants().REPORTING_UnitMetaName;
            this.m_LearningOutcomeAttributeName = ConstantsFactory.GetConstants().REPORTING_LearningOutComeMetaName;
            this.m_Data = data;
            this.m_helperMethods = helperMethods;
        }

        /// <summary>
        /// Raised by reportCopyingProgress and CopyExamsToUsb; with no subscriber, progress and
        /// errors are silently dropped.
        /// </summary>
        public event reportProgressHandler m_ReportProgress;
        public event reporrErrorHandler m_ReportError;

        /// <summary>
        /// Update the user method.
        /// </summary>
        /// <param name="userName">user name parameter.</param>
        /// <param name="password">password parameter.</param>
        public void UpdateUser(string userName, string password)
        {
            // The data layer only ever sees ciphertext. ValidateUser encrypts with the same key
            // and flag, so any change here must be mirrored there or stored users will no longer
            // validate.
            this.m_Data.UpdateUser(this.m_encryption.Encrypt(userName, this.m_EncryptionPasswordForLocalData, false), this.m_encryption.Encrypt(password, this.m_EncryptionPasswordForLocalData, false));
        }

        /// <summary>
        /// Validate a local user.
        /// </summary>
        /// <param name="userName">username parameter.</param>
        /// <param name="password">password parameter.</param>
        /// <returns>boolean as to whether they are valid or not.</returns>
        public bool ValidateUser(string userName, string password)
        {
            // Both values are encrypted exactly as UpdateUser stores them, so the data layer can
            // compare them with the stored ciphertext.
            return this.m_Data.ValidateUser(this.m_encryption.Encrypt(userName, this.m_EncryptionPasswordForLocalData, false), this.m_encryption.Encrypt(password, this.m_EncryptionPasswordForLocalData, false));
        }

        /// <summary>
        /// Get the key codes of the failed exams.
        /// </summary>
        /// <returns>The structure.</returns>
        public string GetFailedExamKeyCodes()
        {
            System.Data.DataSet dataSet = null;
            System.Data.DataTableReader dataTableReader = null;
            // The result wraps the first column of each row in KeyCode elements; rows "A1" and
            // "B2" give
            // <Data><KeyCodes><KeyCode>A1</KeyCode><KeyCode>B2</KeyCode></KeyCodes></Data>.
            StringBuilder resultXml = new System.Text.StringBuilder("<KeyCodes>");
            try
            {
                this.m_Data.GetFailedExamKeyCodes(out dataSet);
                dataTableReader = dataSet.CreateDataReader();
                // With no rows the loop is skipped and the result is an empty
                // <KeyCodes></KeyCodes>, which still counts as a successful result.
                if (dataTableReader.HasRows)
                {
                    while (dataTableReader.Read())
                    {
                        resultXml.Append("<KeyCode>" + dataTableReader[0] + "</KeyCode>");
                    }
                }

                resultXml.Append("</KeyCodes>");
                // The reader is closed before the DataSet it reads from is disposed.
                dataTableReader.Close();
                dataTableReader.Dispose();
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null DataSet from the data layer, is logged and
                // replaced by CouldNotLoadExamDetails; the original exception is not passed on.
                Logger.GetInstance().LogCriticalError(ex.Message, "GetFailedExamKeyCodes", "CLocalAdmin", (int)eLogPriority.MEDIUM);
                throw new CCoreException(EErrorCodes.CouldNotLoadExamDetails);
            }

            return this.m_helperMethods.BuildSuccessfulResult("<Data>" + resultXml.ToString() + "</Data>");
        }

        /// <summary>
        /// Returns "true" or "false" as text. With def false, only the exact, case-sensitive
        /// "false" gives "false", so "False" or null gives "true". With def true the outcome flips:
        /// "false" gives "true" and anything else gives "false".
        /// </summary>
        private string getBooleanValue(string value, bool def = false)
        {
            bool valueFalse = value == "false";
            if (def)
            {
                valueFalse = !valueFalse;
            }

            if (valueFalse)
            {
                return "false";
            }
            else
            {
                return "true";
            }
        }

        /// <summary>
        /// Delete exams.
        /// </summary>
        /// <param name="examKeycodes">keycode parameter.</param>
        public void DeleteExams(string[] examKeycodes)
        {
            DateTime start = DateTime.Now;
            DateTime cutOver = DateTime.Now;
            TimeSpan timeElapsed = new TimeSpan();
            try
            {
                // For each keycode, the files on disk are removed first, then the exam's documents
                // are cleared, then the exam row and finally its items.
                foreach (string examKeyCode in examKeycodes)
                {
                    this.DeleteItems(examKeyCode);
                    start = DateTime.Now;
                    this.m_helperMethods.ClearDocumentsForExam(examKeyCode);
                    this.m_Data.DeleteExam(examKeyCode);
                    cutOver = DateTime.Now;
                    timeElapsed = cutOver.Subtract(start);
                    // Logs only the Seconds component (0 to 59) of the time spent clearing
                    // documents and deleting the exam row.
                    Logger.GetInstance().LogDebugEvent($"DELETING EXAMS TIME!!!!{examKeyCode} inner: {timeElapsed.Seconds}", "CLocalAdmin", "DeleteExams", 23);
                    start = DateTime.Now;
                    this.m_Data.DeleteExamItems(examKeyCode, new string[] { });
                    cutOver = DateTime.Now;
                    timeElapsed = cutOver.Subtract(start);
                    Logger.GetInstance().LogDebugEvent($"DELETING EXAMS TIME!!!!{examKeyCode} inner: {timeElapsed.Seconds}", "CLocalAdmin", "DeleteExams", 433);
                }
            }
            catch (Exception ex)
            {
                // The first failure stops the loop, and exams already processed stay deleted.
                // Whatever the cause, including a null array, the caller receives FileNotFound.
                Logger.GetInstance().LogCriticalError(ex.Message, "CLocalAdmin", "DeleteExams", 403);
                throw new CCoreException(EErrorCodes.FileNotFound);
            }
        }

        public void DeleteItems(string keycode)
        {
            // The keycode is appended directly to the storage path, so that path must end with a
            // separator. A path of "C:\store\" and keycode "ABC" target "C:\store\ABC.xmf" and the
            // folder "C:\store\ABC".
            string localPath = this.m_helperMethods.GetLocalStoragePath() + keycode;
            if (File.Exists(localPath + ".xmf"))
            {
                File.Delete(localPath + ".xmf");
            }

            if (Directory.Exists(localPath))
            {
                // The delete is recursive, so the exam folder goes together with everything inside
                // it.
                Directory.Delete(localPath, true);
            }
        }

        /// <summary>
        /// Set pin for exam.
        /// </summary>
        /// <param name="keycode">keycode param.</param>
        /// <param name="pin">pin value.</param>
        /// <returns>true for successful change.</returns>
        public string SetPinForExam(string keycode, string pin)
        {
            string result = string.Empty;
            try
            {
                int result1 = this.m_Data.GetExamState(keycode);
                // Only exams whose state is 3 or 4 may have their PIN changed.
                if (result1 != 3 && result1 != 4)
                {
                    // Because this throw sits inside the try, the catch below logs it and the
                    // caller receives LocalDatabaseError instead of this code.
                    throw new CCoreException(EErrorCodes.CouldNotSetPin);
                }

                this.m_Data.SetPinForExam(keycode, pin);
                result = "true";
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CLocalAdmin", "SetPinForExam", 32);
                throw new CCoreException(EErrorCodes.LocalDatabaseError);
            }

            // Always "true" when it returns, since every failure path throws.
            return result;
        }

        /// <summary>
        /// Method to report on completed exams.
        /// </summary>
        /// <param name="keycodes">completed exams.</param>
        /// <returns>the break down.</returns>
        public string GetReports(string[] keycodes)
        {
            var result = new StringBuilder();
            try
            {
                // Builds one candidateScript per keycode containing the TestSpecification's inner
                // XML, the student XML, the centre XML and the completion date, all inside a
                // single results root.
                System.Text.StringBuilder xml = new System.Text.StringBuilder("<results>");
                foreach (string keycode in keycodes)
                {
                    string returnXml = string.Empty;
                    string markedXml = string.Empty;
                    string centreXml = string.Empty;
                    DateTime completionDate;
                    System.Xml.XmlNode testSpecNode;
                    xml.Append("<candidateScript>");
                    returnXml = this.m_Data.GetDecryptedStructureXml(keycode);
                    // The stored structure still holds its encrypted insideXML segment, which is
                    // swapped for plaintext here so the LoadXml below can parse it.
                    returnXml = this.decryptLocalData(returnXml);
                    System.Xml.XmlDocument structureDocument = new System.Xml.XmlDocument();
                    structureDocument.LoadXml(returnXml);
                    testSpecNode = structureDocument.SelectSingleNode("//TestSpecification");
                    // A structure without a TestSpecification node throws here, which aborts the
                    // whole report with ResultingFailed.
                    xml.Append(testSpecNode.InnerXml);
                    this.m_Data.GetStudentXml(keycode, out markedXml);
                    xml.Append(markedXml);
                    this.m_Data.GetCentreXml(keycode, out centreXml);
                    xml.Append(centreXml);
                    completionDate = this.m_Data.GetCompletionDate(keycode);
                    // Only the date part is used, but ToString still prints a midnight time in the
                    // current culture's format.
                    xml.Append("<completionDate>" + completionDate.Date.ToString() + "</completionDate>");
                    xml.Append("</candidateScript>");
                }

                xml.Append("</results>");
                System.Xml.XmlDocument stringXml = new System.Xml.XmlDocument();
                stringXml.LoadXml(xml.ToString());
                result.Append("<Points>");
                // createCandidateResults adds includedInResult attributes to learningOutcome nodes
                // of this same document, so the document handed to createBreakdownResults
                // afterwards already carries them; keep this order.
                result.Append(this.createCandidateResults(ref stringXml));
                result.Append(this.createBreakdownResults(stringXml));
                result.Append("</Points>");
            }
            catch (System.Exception exception)
            {
                // A failure on any single keycode discards the report for all of them.
                Logger.GetInstance().LogCriticalError(exception.Message, "CCore", "GetReports", (int)eLogPriority.MEDIUM);
                throw new CCoreException(EErrorCodes.ResultingFailed);
            }

            return result.ToString();
        }

        /// <summary>
        /// Create candidate results.
        /// </summary>
        /// <param name="reportDocument">xml structure.</param>
        /// <returns>the results.</returns>
        private string createCandidateResults(ref System.Xml.XmlDocument reportDocument)
        {
            // The output is a points root holding one boundaries element with a description,
            // followed by one awardPoints element per candidateScript.
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            string value1 = "<points/>";
            xmlDocument.LoadXml(value1);
            System.Xml.XmlElement element = xmlDocument.CreateElement("boundaries");
            System.Xml.XmlElement element3 = xmlDocument.CreateElement("description");
            element3.InnerText = CLocalAdmin.ConstantsFactory.GetConstants().REPORTING_CLOSE_BOUNDARY_DESCRIPTION;
            element.AppendChild(element3);
            xmlDocument.FirstChild.AppendChild(element);
            System.Xml.XmlDocument xmlDocument2 = null;
            System.Xml.XmlDocument xmlDocument3 = null;
            foreach (System.Xml.XmlNode xmlNode in reportDocument.SelectNodes("//candidateScript"))
            {
                xmlDocument2 = new System.Xml.XmlDocument();
                // Each script is copied into its own document so that the '//' queries below
                // search only this candidate; run against reportDocument, they would always return
                // the first candidate's values.
                xmlDocument2.LoadXml(xmlNode.OuterXml);
                // A second copy as an XDocument feeds the LINQ-based marking API.
                System.Xml.Linq.XDocument xDocument = System.Xml.Linq.XDocument.Parse(xmlDocument2.OuterXml);
                element = xmlDocument.CreateElement("awardPoints");
                xmlDocument.FirstChild.AppendChild(element);
                this.appendNodeToNode(element, "studentNumber", xmlDocument2.SelectSingleNode("//studentResult/studentNumber").InnerText);
                this.appendNodeToNode(element, "subject", xmlDocument2.SelectSingleNode("//courseResult/description").InnerText);
                this.appendNodeToNode(element, "centreNumber", xmlDocument2.SelectSingleNode("//centre/centreNumber").InnerText);
                this.appendNodeToNode(element, "completionDate", xmlDocument2.SelectSingleNode("//completionDate").InnerText);
                this.appendNodeToNode(element, "courseCode", xmlDocument2.SelectSingleNode("//testDetails/course/code").InnerText);
                // Wrapping the found Structure in a new XDocument copies it, because LINQ to XML
                // clones an element that already has a parent; the marking specification is read
                // from that copy.
                System.Xml.Linq.XElement node = System.Xml.XPath.Extensions.XPathSelectElement(xDocument, "//Structure");
                Surpass.BusinessLogic.Marking.ExamMarking.MarkingSpecification markingSpecification = this.m_ExamReader.GetMarkingSpecification(new System.Xml.Linq.XDocument(new object[]
                {
                    node
                }));
                // The exam is marked again here, and its result XML supplies the percentage,
                // grade, marks and first boundary below.
                string results = this.m_marker.MarkExam(node, null, null, markingSpecification).ResultData.ToString();
                xmlDocument3 = new System.Xml.XmlDocument();
                xmlDocument3.LoadXml(results);
                // Each of these lookups reads a text() node; if a node is missing, .Value on null
                // throws and ends the whole report.
                this.appendNodeToNode(element, "percentage", xmlDocument3.SelectSingleNode("//markData/percentageMark/text()").Value);
                this.appendNodeToNode(element, "level", xmlDocument3.SelectSingleNode("//markData/scoreGradeAchieved/text()").Value);
                this.appendNodeToNode(element, "totalMark", xmlDocument3.SelectSingleNode("//markData/totalMark/text()").Value);
                this.appendNodeToNode(element, "awardMark", xmlDocument3.SelectSingleNode("//markData/awardMark/text()").Value);
                this.appendNodeToNode(element, "currentBoundary", xmlDocument3.SelectSingleNode("//markData/currentBoundaryValue/text()").Value);
                // Only the first boundary in the marking result is reported.
                this.appendNodeToNode(element, "boundary", xmlDocument3.SelectSingleNode("//boundaries/boundary/description/text()").Value);
                this.appendNodeToNode(element, "boundaryValue", xmlDocument3.SelectSingleNode("//boundaries/boundary/value/text()").Value);
                this.appendNodeToNode(element, "boundaryType", xmlDocument3.SelectSingleNode("//boundaries/boundary/type/text()").Value);
                // This is the only lookup that tolerates absence: a missing node produces the
                // placeholder text instead of an exception.
                System.Xml.XmlNode userInfo = xmlDocument3.SelectSingleNode("//userInformation/user20402/text()");
                if (userInfo == null)
                {
                    this.appendNodeToNode(element, "lo20402", "20402 Not Found");
                }
                else
                {
                    this.appendNodeToNode(element, "lo20402", userInfo.Value);
                }

                // Each outcomeType in the marking result flags its matching learningOutcome in the
                // original script. For number="2" and outcome="U1", the query is
                // learningOutcome[@number='2' and @outcome='U1'].
                System.Xml.XmlNodeList outcomeTypes = xmlDocument3.SelectNodes("//outcomeTypes/outcomeType");
                if (outcomeTypes.Count > 0)
                {
                    foreach (System.Xml.XmlNode node3 in outcomeTypes)
                    {
                        string learningOutComeValue = node3.Attributes["number"].Value;
                        string unitValue = node3.Attributes["outcome"].Value;
                        System.Xml.XmlAttribute att17;
                        // xmlNode belongs to reportDocument, not to the copy, so the attribute
                        // added below is visible to the caller's document.
                        System.Xml.XmlNode learningOutcome = xmlNode.SelectSingleNode(".//learningOutcomes/learningOutcome[@number='" + learningOutComeValue + "' and @outcome='" + unitValue + "']");
                        if (learningOutcome != null)
                        {
                            att17 = learningOutcome.OwnerDocument.CreateAttribute("includedInResult");
                            att17.Value = "true";
                            try
                            {
                                // Appending an attribute whose name already exists replaces it;
                                // any failure is only logged, and marking continues.
                                learningOutcome.Attributes.Append(att17);
                            }
                            catch (Exception ex)
                            {
                                Logger.GetInstance().LogException(ex, "CLocalAdmin", "createCandidateResults", (int)eLogPriority.MEDIUM);
                            }
                        }
                    }
                }

                this.appendNodeToNode(element, "forename", xmlDocument2.SelectSingleNode("//studentResult/forename").InnerText);
                // Read from the original node with a relative path; its content is the same as the
                // copy's.
                this.appendNodeToNode(element, "examName", xmlNode.SelectSingleNode(".//testDetails/name").InnerText);
                this.appendNodeToNode(element, "surname", xmlDocument2.SelectSingleNode("//studentResult/surname").InnerText);
                this.appendNodeToNode(element, "dateOfBirth", xmlDocument2.SelectSingleNode("//studentResult/dateOfBirth").InnerText);
                this.appendNodeToNode(element, "gender", xmlDocument2.SelectSingleNode("//studentResult/gender").InnerText);
                this.appendNodeToNode(element, "centreName", xmlDocument2.SelectSingleNode("//centre/centreName").InnerText);
                this.appendNodeToNode(element, "courseName", xmlDocument2.SelectSingleNode("//testDetails/course/name").InnerText);
                // These totals come from the candidate's stored markData (xmlDocument2), not from
                // the freshly marked result (xmlDocument3) used earlier.
                this.appendNodeToNode(element, "totalAwardMark", xmlDocument2.SelectSingleNode("//markData/awardMark").InnerText);
                this.appendNodeToNode(element, "totalAllocatedMark", xmlDocument2.SelectSingleNode("//markData/totalMark").InnerText);
                this.appendNodeToNode(element, "points", xmlDocument2.SelectSingleNode("//markData/percentageMark").InnerText);
                this.appendNodeToNode(element, "boundaryInclude", "true");
                this.appendNodeToNode(element, "examLevel", xmlDocument2.SelectSingleNode("//markData/scoreGradeAchieved").InnerText);
            }

            // The resulting string is concatenated into GetReports' Points element.
            return xmlDocument.OuterXml;
        }

        /// <summary>
        /// Method to append an element to the structure xml.
        /// </summary>
        /// <param name="node">node to be added.</param>
        /// <param name="name">name to be given.</param>
        /// <param name="value">value to be added.</param>
        private void appendNodeToNode(System.Xml.XmlNode node, string name, string value)
        {
            // The element must be created by the target's own document, because AppendChild
            // rejects nodes from another document.
            System.Xml.XmlElement test = node.OwnerDocument.CreateElement(name);
            // A null value yields an empty element such as <name/>; text is escaped when the
            // document is serialised.
            if (value != null)
            {
                System.Xml.XmlText text1 = node.OwnerDocument.CreateTextNode(value);
                test.AppendChild(text1);
            }

            node.AppendChild(test);
        }

        /// <summary>
        /// Update duration for exam method.
        /// </summary>
        /// <param name="keycode">keycode param.</param>
        /// <param name="duration">duration param.</param>
        /// <param name="reason">reason for the update.</param>
        /// <returns>a string data.</returns>
        public string UpdateDurationForExam(string keycode, string duration, string reason)
        {
            System.Xml.XmlDocument structureDocument = new System.Xml.XmlDocument();
            System.Xml.XmlNode structureNode;
            System.Xml.XmlAttribute displayAttribute;
            object lockObject;
            string result = string.Empty;
            System.Xml.XmlNode cNode;
            try
            {
                // Unlike GetReports, the structure is parsed as returned here, without passing
                // through decryptLocalData.
                string structureString = this.m_Data.GetDecryptedStructureXml(keycode);
                structureDocument.LoadXml(structureString);
                structureNode = structureDocument.SelectSingleNode("//Structure");
                // A missing Structure node returns the string "10005" instead of throwing; success
                // returns "0".
                if (structureNode == null)
                {
                    result = "10005";
                }
                else
                {
                    // The '//' path searches the whole document, not just below Structure. If
                    // nothing matches, the value goes into a SubOrInnerDisplay attribute on
                    // Structure instead.
                    cNode = structureNode.SelectSingleNode("//subOrInnerDisplay");
                    if (cNode != null)
                    {
                        cNode.Value = "subDisplay";
                    }
                    else
                    {
                        displayAttribute = structureDocument.CreateAttribute("SubOrInnerDisplay");
                        displayAttribute.Value = "subDisplay";
                        structureNode.Attributes.Append(displayAttribute);
                    }

                    // Both elements must exist, or the null access is caught and reported as
                    // UnableToUpdateDuration.
                    structureDocument.SelectSingleNode("//examDuration").InnerText = duration;
                    structureDocument.SelectSingleNode("//durationReason").InnerText = reason;

                    // The lock object comes from the data layer, so this write is serialised
                    // against any other code that locks StructureLock.
                    lockObject = this.m_Data.StructureLock;

                    // Enter the exclusive lock
                    bool lockWasTaken = false;
                    try
                    {
                        // The ref flag is set only once the lock is actually acquired, so the
                        // finally block releases it only in that case.
                        System.Threading.Monitor.Enter(lockObject, ref lockWasTaken);

                        // Update the xml to the file.
                        this.m_Data.UpdateStructureXml(keycode, this.m_encryption.Encrypt(structureDocument.OuterXml, this.m_EncryptionPasswordForLocalData, true));
                    }
                    finally
                    {
                        if (lockWasTaken)
                        {
                            System.Threading.Monitor.Exit(lockObject);
                        }
                    }

                    result = "0";
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCore", "VoidExamByKeyCode", (int)eLogPriority.MEDIUM);
                throw new CCoreException(EErrorCodes.UnableToUpdateDuration);
            }

            return result;
        }

        private string decryptLocalData(string encryptedStructure)
        {
            string encryptedLocalData;
            // If either marker is missing, IndexOf returns -1 and the Substring calls below throw
            // ArgumentOutOfRangeException.
            int pos = encryptedStructure.IndexOf(this.m_LocalDataStartNode);
            int posLast = encryptedStructure.IndexOf(this.m_LocalDataEndNode);
            System.Xml.XmlDocument localData = new System.Xml.XmlDocument();
            // The length simplifies to posLast - pos + end-marker length, so the slice runs from
            // the start marker through the end marker. For "<a><insideXML>XYZ</insideXML></a>",
            // pos = 3 and posLast = 17, giving length 26 and, after both markers are removed,
            // "XYZ".
            encryptedLocalData = encryptedStructure.Substring(pos, encryptedStructure.Length - pos - (encryptedStructure.Length - posLast) + this.m_LocalDataEndNode.Length).Replace(this.m_LocalDataStartNode, "");
            encryptedLocalData = encryptedLocalData.Replace(this.m_LocalDataEndNode, "");
            // The decrypted text is wrapped in the markers and parsed, so it must be well-formed
            // content; the parse also normalises its serialisation.
            localData.LoadXml(this.m_LocalDataStartNode + this.m_encryption.Decrypt(encryptedLocalData, this.m_EncryptionPasswordForLocalData, true) + this.m_LocalDataEndNode);
            // Prefix, plaintext insideXML element and suffix are joined, so the output differs
            // from the input only inside the markers.
            return encryptedStructure.Substring(0, pos) + localData.InnerXml + encryptedStructure.Substring(posLast + this.m_LocalDataEndNode.Length);
        }

        public void setExamState(string keyCode, int newState)
        {
            // Passed straight to the data layer, with none of the state checks that SetPinForExam
            // applies.
            this.m_Data.SetExamState(keyCode, newState);
        }

        private System.Xml.XmlDocument getLocalDataNode(string encryptedStructure)
        {
            int pos = encryptedStructure.IndexOf(this.m_LocalDataStartNode);
            int posLast = encryptedStructure.IndexOf(this.m_LocalDataEndNode);
            System.Xml.XmlDocument result = new System.Xml.XmlDocument();
            // Uses the same marker arithmetic as decryptLocalData, but returns the parsed document
            // whose root is insideXML instead of splicing it back into the structure.
            string encryptedLocalData = encryptedStructure.Substring(pos, encryptedStructure.Length - pos - (encryptedStructure.Length - posLast) + this.m_LocalDataEndNode.Length).Replace(this.m_LocalDataStartNode, "");
            encryptedLocalData = encryptedLocalData.Replace(this.m_LocalDataEndNode, "");
            result.LoadXml(this.m_LocalDataStartNode + this.m_encryption.Decrypt(encryptedLocalData, this.m_EncryptionPasswordForLocalData, true) + this.m_LocalDataEndNode);
            return result;
        }

        public void CopyExamsToUsb(DirectoryInfo source, DirectoryInfo destination, bool Overwrite, bool format)
        {
            // The exams list also serves as a breadth-first queue: dirIndex walks it while
            // subdirectories are appended to its end, so every nested folder is visited once.
            var exams = new List<DirectoryInfo>();
            var files = new List<FileInfo>();
            int dirIndex = 0;
            long value = exams.Count;
            string driveLetter = destination.Root.Name;
            try
            {
                // With format set, the destination's contents are removed first, and any failure
                // there is handled by the catch below like a copy failure.
                if (format)
                {
                    this.FormatUsb(destination);
                }

                exams.Add(source);
                value = exams.Count;
                while (dirIndex < exams.Count)
                {
                    DirectoryInfo[] dir = exams[dirIndex].GetDirectories("*.*");

                    for (int Count = 0; Count < dir.Length; Count++)
                    {
                        DirectoryInfo file = dir[Count];
                        exams.Add(file);
                    }

                    FileInfo[] copied = exams[dirIndex].GetFiles("*.*");

                    for (int Count = 0; Count < copied.Length; Count++)
                    {
                        FileInfo file = copied[Count];
                        files.Add(file);
                    }

                    dirIndex++;
                    this.reportCopyingProgress(value, dirIndex, "evaluating structure");
                }

                long currentIndex = 0;
                value = exams.Count;
                foreach (DirectoryInfo examDirectory in exams)
                {
                    currentIndex += 1;
                    if (examDirectory.Exists)
                    {
                        // The relative part is the full name minus the source prefix. With source
                        // "C:\exams", destination "E:\copy" and folder "C:\exams\K1", the path
                        // becomes "E:\copy\" + "\K1". The source itself maps to the destination
                        // folder, which recreates it after a format.
                        string newDirectoryName = destination.FullName + @"\" + examDirectory.FullName.Remove(0, source.FullName.Length);
                        if (!Directory.Exists(newDirectoryName))
                        {
                            Directory.CreateDirectory(newDirectoryName);
                        }
                    }

                    this.reportCopyingProgress(value, currentIndex, "copying folders");
                }

                currentIndex = 0;
                value = files.Count;
                foreach (FileInfo examFile in files)
                {
                    currentIndex += 1;
                    if (examFile.Exists)
                    {
                        // Keycodes.dex is also placed at the destination root, but only if none
                        // exists there yet; it is still mirrored to its usual relative path below.
                        if (examFile.Name == "Keycodes.dex")
                        {
                            string newExamCodesFile = destination.FullName + @"\Keycodes.dex";
                            if (!File.Exists(newExamCodesFile))
                            {
                                examFile.CopyTo(newExamCodesFile, false);
                            }
                        }

                        string newFileName = destination.FullName + @"\" + examFile.FullName.Remove(0, source.FullName.Length);
                        // Overwrite replaces existing copies; otherwise files already present at
                        // the destination are left untouched.
                        if (Overwrite)
                        {
                            examFile.CopyTo(newFileName, true);
                        }
                        else if (!File.Exists(newFileName))
                        {
                            examFile.CopyTo(newFileName, false);
                        }

                        // Runs even when the copy was skipped because the file already existed, so
                        // the destination Options.dex always has SaveXMLofMarkedExam changedValue
                        // set to false. A missing item or an unreadable file is only logged.
                        if (examFile.Name == "Options.dex")
                        {
                            var xd = new System.Xml.XmlDocument();
                            try
                            {
                                xd.Load(newFileName);
                                ((System.Xml.XmlElement)xd.SelectSingleNode("//assessorOptionItem[@itemKey='SaveXMLofMarkedExam']")).SetAttribute("changedValue", "false");
                                xd.Save(newFileName);
                            }
                            catch (Exception ex)
                            {
                                Logger.GetInstance().LogException(ex, "CCore", "CopyFiles", (int)eLogPriority.MEDIUM);
                            }
                        }
                    }

                    this.reportCopyingProgress(value, currentIndex, "copying files");
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "CCore", "CopyFiles", (int)eLogPriority.MEDIUM);
                // Errors are not rethrown. If the drive can no longer be detected, a memory-stick
                // error with ErrorCopyingExams is raised; otherwise a non-fatal ErrorOccurred.
                // Either way a final "cancelled" progress follows.
                if (!DetectMemoryStick.Detect(driveLetter))
                {
                    if (this.m_ReportError != null)
                    {
                        CCoreException nonFatalError = new CCoreException(EErrorCodes.ErrorCopyingExams);
                        this.m_ReportError(this.m_helperMethods.BuildMemoryStickErrorReturn(nonFatalError.Message, (int)EErrorCodes.ErrorCopyingExams));
                    }
                }
                else if (this.m_ReportError != null)
                {
                    CCoreException nonFatalError = new CCoreException(EErrorCodes.ErrorOccurred);
                    this.m_ReportError(this.m_helperMethods.BuildNonFatalFullReturn(nonFatalError.Message, (int)EErrorCodes.ErrorOccurred));
                }

                this.reportCopyingProgress(0, 0, "cancelled");
            }
        }

        public void FormatUsb(DirectoryInfo source)
        {
            List<DirectoryInfo> dirs = new List<DirectoryInfo>();
            List<FileInfo> files = new List<FileInfo>();
            int i = 0;
            int max = 0;
            // A null or nonexistent folder is rejected before anything is deleted.
            if (source == null)
            {
                throw new CCoreException(EErrorCodes.ErrorOccurred);
            }

            if (!source.Exists)
            {
                throw new CCoreException(EErrorCodes.ErrorOccurred);
            }

            // The source itself is in the list, so the directory phase below also tries to delete
            // the source folder.
            dirs.Add(source);

            while (i < dirs.Count)
            {
                DirectoryInfo[] dir = dirs[i].GetDirectories("*.*");
                for (int k = 0; k < dir.Length; k++)
                {
                    DirectoryInfo file = dir[k];
                    dirs.Add(file);
                }

                FileInfo[] copied = dirs[i].GetFiles("*.*");
                for (int k = 0; k < copied.Length; k++)
                {
                    FileInfo file = copied[k];
                    files.Add(file);
                }

                i++;
            }

            i = 0;
            max = files.Count;
            // Files are deleted first and directories afterwards. Each failure is logged and
            // skipped, so a locked file does not stop the rest.
            foreach (FileInfo examFile in files)
            {
                try
                {
                    if (examFile.Exists)
                    {
                        examFile.Delete();
                    }
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogException(ex, "CCore", "CopyFiles", (int)eLogPriority.MEDIUM);
                }

                i++;
                this.reportCopyingProgress(max, i, "deleting files");
            }

            i = 0;
            max = dirs.Count;
            // Breadth-first order puts parents before their children, and a parent's recursive
            // delete removes its children along with it.
            foreach (DirectoryInfo dir in dirs)
            {
                try
                {
                    if (dir.Exists)
                    {
                        dir.Delete(true);
                    }
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogException(ex, "CCore", "CopyFiles", (int)eLogPriority.MEDIUM);
                }

                i++;
                // Both phases report the same "deleting files" label, with their own totals.
                this.reportCopyingProgress(max, i, "deleting files");
            }
        }

        public void reportCopyingProgress(long total, long current, string attempts)
        {
            StringBuilder builder = new StringBuilder();
            // Total 10, current 4 and "copying files" produce {"ProgressDescription":"Exported
            // Main pupil and centre details (no
            // marks)","Total":0,"Current":0,"ExportPercent":10,"DisplayPercent":4,"Attempts":"copying
            // files"}.
            builder.AppendFormat(
                this.m_ProgressStringTemplate,
                total.ToString(),
                current.ToString(),
                attempts);
            if (this.m_ReportProgress != null)
            {
                // The label "finished" sends a non-fatal "Copying stopped" return in place of the
                // progress JSON.
                if (attempts == "finished")
                {
                    this.m_ReportProgress(this.m_helperMethods.BuildNonFatalFullReturn("Copying stopped", (int)EErrorCodes.ErrorOccurred));
                }
                else
                {
                    this.m_ReportProgress(this.m_helperMethods.BuildSuccessfulResult(builder.ToString()));
                }
            }
        }

        public void Dispose()
        {
            // Only the data layer is released; event subscribers stay attached.
            if (this.m_Data != null)
            {
                this.m_Data.Dispose();
            }
        }
    }
}
