/*
 * Runs the local admin tasks for exams held on the client. Credentials and exam structure XML are
 * encrypted with one fixed local-data key before they reach m_Data. Exam rows and failed keycodes
 * come back as XML result strings. Exams are deleted from disk and from the database. Pins and
 * durations are changed. Reports are built by joining each exam's decrypted structure, student and
 * centre XML, marking it, and then emitting candidate and aggregation XML. Copying to USB scans
 * the source tree breadth-first, mirrors its folders and files, and sends progress and errors
 * through the m_ReportProgress and m_ReportError events. Every operation shares the injected
 * m_Data, which Dispose releases.
 */
using Easy.MessageHub;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Surpass.Common.Encryption.FenreLia;
using SecureClientCore.Data;
using SecureClientCore.Logging;
using SecureClientCore.Marking;
using SecureClientCore.Utility;
using Surpass.BusinessLogic.Marking.ExamMarking;
using Surpass.Common.Errors;

namespace SecureClientCore.Local
{
    /// <summary>
    /// CLocalAdmin class.
    /// </summary>
    public sealed partial class CLocalAdmin : ICLocalAdmin, IDisposable
    {
        #region internal variables.
        private readonly SecureClientCore.Utility.IHelperMethods m_helperMethods;
        private readonly Data.IData m_Data;
        private readonly IExamMarkerController m_marker;
        /// <summary>
        /// Shared reader that BuildReportXml uses to turn each report element into a marking
        /// specification before it is marked.
        /// </summary>
        private readonly IExamMarkingReader m_ExamReader = SecureClientCore.Utility.ExamMarkingReader.GetInstance();
        private readonly Encryption m_encryption = new Encryption();
        /// <summary>
        /// The start and end markers that ProcessExamStructure searches for to find the encrypted
        /// section inside an exam structure string.
        /// </summary>
        private readonly string m_LocalDataStartNode = ConstantsFactory.GetConstants().Sync_Local_Data_StartNode;
        private readonly string m_LocalDataEndNode = ConstantsFactory.GetConstants().Sync_Local_Data_EndNode;
        /// <summary>
        /// reportCopyingProgress fills this template with total, current and the step text as
        /// format arguments 0, 1 and 2.
        /// </summary>
        private readonly string m_ProgressStringTemplate = ConstantsFactory.GetConstants().CopyFile_ProgressMessageTemplate;
        /// <summary>
        /// Key passed to every Encrypt and Decrypt call in this class: credentials, updated
        /// structure XML and the marked section handled by ProcessExamStructure.
        /// </summary>
        private readonly string m_EncryptionPasswordForLocalData = ConstantsFactory.GetConstants().Sync_Local_Data_EncryptionKey;
        private readonly string m_UnitAttributeName;
        private readonly string m_LearningOutcomeAttributeName;

        /// <summary>
        /// This factory is static and public, so replacing it affects every instance. The field
        /// initializers above read it when an instance is constructed, so it must be set before
        /// construction.
        /// </summary>
        public static SecureClientCore.Utility.IConstantsFactory ConstantsFactory = new CConstantsFactory();

        #endregion
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="markerController">Object for marking exams.</param>
        /// <param name="helperMethods">Object for building returns.</param>
        /// <param name="data">Object for sccesing the local database.</param>
        public CLocalAdmin(IExamMarkerController markerController, SecureClientCore.Utility.IHelperMethods helperMethods, Data.IData data)
        {
            // The constructor does no null checks. A null data object only fails when a method
            // first uses it, although Dispose tolerates null.
            this.m_marker = markerController;
            this.m_helperMethods = helperMethods;
            this.m_Data = data;
            this.m_LearningOutcomeAttributeName = ConstantsFactory.GetConstants().REPORTING_LearningOutComeMetaName;
            this.m_UnitAttributeName = ConstantsFactory.GetConstants().REPORTING_UnitMetaName;
        }

        #region external events
        /// <summary>
        /// Raised by CopyExamsToUsb when copying fails. The payload is an error result string built
        /// by the helper methods.
        /// </summary>
        public delegate void reporrErrorHandler(string returnData);
        public event reporrErrorHandler m_ReportError;

        /// <summary>
        /// Raised by reportCopyingProgress. Nothing is sent while no handler is attached.
        /// </summary>
        public delegate void reportProgressHandler(string returnData);
        public event reportProgressHandler m_ReportProgress;
        #endregion

        #region interface implementations.

        /// <summary>
        /// Updates login credentials in the database.
        /// </summary>
        /// <param name="userName">User name used for admin login. Should not be encrypted.</param>
        /// <param name="password">Password used for admin login. Should not be encrypted.</param>
        public void UpdateUser(string userName, string password)
        {
            // Both values are encrypted with the same key and flag before storage. ValidateUser
            // encrypts in the same way, so the data layer always receives credentials in one form.
            this.m_Data.UpdateUser(this.m_encryption.Encrypt(userName, m_EncryptionPasswordForLocalData, true), this.m_encryption.Encrypt(password, m_EncryptionPasswordForLocalData, true));
        }

        /// <summary>
        /// Validates user credentials
        /// </summary>
        /// <param name="userName">User name used for admin login. Should not be encrypted.</param>
        /// <param name="password">Password used for admin login. Should not be encrypted.</param>
        /// <returns></returns>
        public bool ValidateUser(string userName, string password)
        {
            return this.m_Data.ValidateUser(this.m_encryption.Encrypt(userName, m_EncryptionPasswordForLocalData, true), this.m_encryption.Encrypt(password, m_EncryptionPasswordForLocalData, true));
        }

        /// <summary>
        /// Gets a result listing the exams held locally: one Exam element per exam row, each column (but the
        /// binary ones) as a child element, its values in the current culture as the admin console parses them.
        /// </summary>
        /// <returns>Returns the result XML.</returns>
        public string GetExams()
        {
            // The envelope is opened here and closed after the try. If anything fails, the partial
            // text is dropped because a CCoreException is thrown instead.
            StringBuilder examsBuilder = new StringBuilder("<result><return><Exams>");

            try
            {
                DataSet ds = null;
                // If GetExams leaves ds null, CreateDataReader throws. The catch below turns that
                // into UnderlyingServiceError.
                this.m_Data.GetExams(out ds);

                // NextResult is never called, so only the rows of the first table in the DataSet
                // are visited.
                using (DataTableReader reader = ds.CreateDataReader())
                {
                    while (reader.Read() == true)
                    {
                        examsBuilder.Append("<Exam>");
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // Binary columns are skipped, so blobs never appear in the listing.
                            if (reader.GetFieldType(i) == typeof(byte[]))
                            {
                                continue;
                            }

                            string name = reader.GetName(i);
                            // The column name is used as the element name as it stands. The value
                            // goes through Convert.ToString in the current culture and is then
                            // escaped; DBNull becomes empty text. For example, a Keycode column
                            // holding A&B gives <Keycode>A&amp;B</Keycode>.
                            examsBuilder.Append("<" + name + ">" + System.Security.SecurityElement.Escape(Convert.ToString(reader.GetValue(i))) + "</" + name + ">");
                        }

                        examsBuilder.Append("</Exam>");
                    }
                }

                // The DataSet is disposed only on the success path.
                ds.Dispose();
            }
            catch (Exception ex)
            {
                // Only the message is logged. The original exception is replaced by a generic
                // service error.
                Logger.GetInstance().LogCriticalError(ex.Message, "CLocalAdmin-GetExams", "GetExams", 4);
                throw new CCoreException(EErrorCodes.UnderlyingServiceError);
            }

            examsBuilder.Append("</Exams></return></result>");
            return examsBuilder.ToString();
        }

        /// <summary>
        /// Gets a result containing the failed exam keycodes.
        /// </summary>
        /// <returns>Returns the result XML.</returns>
        public string GetFailedExamKeyCodes()
        {
            // This builder already opens <resultData>, and the return line wraps it in another.
            // The final payload nests as
            // <resultData><service><resultData><ke>…</ke></resultData></service></resultData>
            // inside the successful result.
            StringBuilder outerBuilder = new StringBuilder("<service><resultData>");

            try
            {
                DataSet ds = null;
                this.m_Data.GetFailedExamKeyCodes(out ds);

                using (DataTableReader innerBuilder = ds.CreateDataReader())
                {
                    // With no rows, only the empty service envelope is produced.
                    if (innerBuilder.HasRows == true)
                    {
                        while (innerBuilder.Read() == true)
                        {
                            // The first column's text of each row goes straight between <ke> tags
                            // without escaping.
                            outerBuilder.Append("<ke>" + innerBuilder[0]?.ToString() + "</ke>");
                        }
                    }

                    outerBuilder.Append("</resultData></service>");
                    // Closing inside the using block is followed by Dispose when the block ends;
                    // the reader is already closed by then.
                    innerBuilder.Close();
                }

                ds.Dispose();
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CDataAdaptor-GetFailedExamKeyCodes", "GetFailedExamKeyCodes", 4);
                throw new CCoreException(EErrorCodes.UnderlyingServiceError);
            }

            return this.m_helperMethods.BuildSuccessfulResult("<resultData>" + outerBuilder.ToString() + "</resultData>");
        }

        /// <summary>
        /// Deletes Exams.
        /// </summary>
        /// <param name="examKeycodes">Keycodes of exams to delete.</param>
        public void DeleteExams(string[] examKeycodes)
        {
            DateTime t0 = default(DateTime), t1 = default(DateTime);
            TimeSpan delta = default(TimeSpan);

            try
            {
                // A null array throws here and is reported as DataSaveError. Each keycode is
                // handled fully before the next. A failure stops the loop, and exams deleted
                // earlier in the call stay deleted.
                foreach (string examKeycode in examKeycodes)
                {
                    // Files on disk go first, then helper-held documents, then the exam row, then
                    // its item rows.
                    this.DeleteItems(examKeycode);

                    t0 = System.DateTime.Now;
                    this.m_helperMethods.ClearDocumentsForExam(examKeycode);
                    this.m_Data.DeleteExam(examKeycode);
                    t1 = System.DateTime.Now;
                    delta = new TimeSpan();
                    // Seconds is only the seconds component of the span, so a 75-second delete
                    // logs 15 and a sub-second one logs 0.
                    delta = t1.Subtract(t0);

                    Logger.GetInstance().LogDebugEvent("DeleteExams: Delete exam from LocalData keycode: " + examKeycode + " time taken (s):" + delta.Seconds.ToString(CultureInfo.InvariantCulture), "CDataAdaptor: SetPinForExam", "SetPinForExam", 260);

                    t0 = System.DateTime.Now;
                    this.m_Data.DeleteExamItems(examKeycode, new string[] { });
                    t1 = System.DateTime.Now;
                    delta = t1.Subtract(t0);

                    Logger.GetInstance().LogDebugEvent("DeleteExams: Delete items for exam keycode: " + examKeycode + " time taken (s):" + delta.Seconds.ToString(CultureInfo.InvariantCulture), "CDataAdaptor: SetPinForExam", "SetPinForExam", 256);
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CDataAdaptor: SetPinForExam", "SetPinForExam", 280);
                throw new CCoreException(EErrorCodes.DataSaveError);
            }
        }

        /// <summary>
        /// Delete the structure xml, items, images and attachments for a particlar exam keycode.
        /// </summary>
        /// <param name="keycode">The keycode of the exam to delete structure xml, enems, imges etc.</param>
        public void DeleteItems(string keycode)
        {
            // The keycode is appended without a separator. For example, storage path C:\Store\ and
            // keycode K1 give C:\Store\K1 and C:\Store\K1_masterbook.bookx. The result lands
            // inside the storage folder only when that path ends with a separator.
            string path = this.m_helperMethods.GetLocalStoragePath() + keycode;
            // The existence checks make a missing book file or folder a no-op. Other IO errors
            // propagate; from DeleteExams they become DataSaveError.
            if (File.Exists(path + "_masterbook.bookx"))
            {
                File.Delete(path + "_masterbook.bookx");
            }

            if (Directory.Exists(path))
            {
                // A recursive delete removes the exam folder with all its images, attachments and
                // subfolders.
                Directory.Delete(path, recursive: true);
            }
        }

        /// <summary>
        /// Changes pincode for the particular exam.
        /// </summary>
        /// <param name="keycode">Exam key code.</param>
        /// <param name="pin">The new pin for the given exam.</param>
        /// <returns>Effected xml.</returns>
        public string SetPinForExam(string keycode, string pin)
        {
            string resultOuter = "";

            try
            {
                int examState = this.m_Data.GetExamState(keycode);

                // Pins can be changed only in engineering or fixed mode. Any other state throws
                // inside the try, and the catch replaces that with UnderlyingServiceError, so
                // callers never see DataSaveError from here.
                switch (examState)
                {
                    case ExamState.ENGINEERING_MODE:
                    case ExamState.FIXED_MODE:
                        this.m_Data.SetPinForExam(keycode, pin);
                        resultOuter = "<markings>complete</markings>";
                        break;
                    default:
                        throw new CCoreException(EErrorCodes.DataSaveError);
                }

            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CDataAdaptor:SetPinForExam", "SetPinForExam", 286);
                throw new CCoreException(EErrorCodes.UnderlyingServiceError);
            }
            return resultOuter;
        }

        /// <summary>
        /// Retrieves reports for the given exam keycodes.
        /// </summary>
        /// <param name="keycodes">List of exam keycodes.</param>
        /// <returns>XML containing reports.</returns>
        public string GetReports(string[] keycodes)
        {
            string resultOuter = string.Empty;

            try
            {
                StringBuilder outerBuilder = new StringBuilder();
                StringBuilder innerBuilder = new StringBuilder("<reports>");

                // Each keycode becomes one report element holding, in order: keycode, the children
                // of the structure's Exam root, the student XML, the centre XML, and the
                // completion date.
                foreach (string keycode in keycodes)
                {
                    string structureXml;
                    string studentXml, centreXml;
                    XmlNode assessmentNode;
                    DateTime completionDate;

                    innerBuilder.Append("<report>");

                    structureXml = this.m_Data.GetDecryptedStructureXml(keycode);

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(structureXml);
                    // The decrypted structure's root must be named Exam. Otherwise assessmentNode
                    // is null, the next lines throw, and the whole call fails with
                    // UnderlyingServiceError.
                    assessmentNode = doc.SelectSingleNode("Exam");
                    innerBuilder.Append("<keycode>" + System.Security.SecurityElement.Escape(keycode) + "</keycode>");
                    // InnerXml inlines the exam's children directly under report. BuildReportXml
                    // later reads report/name, report/reference, report/duration and similar paths
                    // from them.
                    innerBuilder.Append(assessmentNode.InnerXml);

                    this.m_Data.GetStudentXml(keycode, out studentXml);
                    // The student XML is appended as raw text. BuildReportXml requires
                    // report/candidate/reference, firstname, lastname, dateofbirth and gender, so
                    // it must supply a candidate element with those children.
                    innerBuilder.Append(studentXml);

                    this.m_Data.GetCentreXml(keycode, out centreXml);
                    // Also raw. BuildReportXml reads report/centre/name and reference only
                    // optionally.
                    innerBuilder.Append(centreXml);

                    completionDate = this.m_Data.GetCompletionDate(keycode);
                    // Only the date part is kept, but ToString still prints it with a midnight
                    // time in the current culture's default format.
                    innerBuilder.Append("<datecomplete>" + completionDate.Date.ToString() + "</datecomplete>");
                    innerBuilder.Append("</report>");
                }

                innerBuilder.Append("</reports>");
                XmlDocument reportDocument = new XmlDocument();
                // The assembled reports are parsed as one document, so a malformed fragment from
                // any exam fails the whole request.
                reportDocument.LoadXml(innerBuilder.ToString());
                outerBuilder.Append("<lockdown>");
                // BuildReportXml adds marked="true" to item nodes inside reportDocument. It must
                // run before GetAggregationXml so the aggregation sees those flags.
                outerBuilder.Append(this.BuildReportXml(ref reportDocument));
                outerBuilder.Append(this.GetAggregationXml(reportDocument));
                outerBuilder.Append("</lockdown>");
                resultOuter = outerBuilder.ToString();
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CDataAdaptor: GetReports", "GetReports", 295);
                throw new CCoreException(EErrorCodes.UnderlyingServiceError);
            }

            return resultOuter;
        }

        /// <summary>
        /// Marks each report in the given document and builds the candidate report XML.
        /// </summary>
        /// <param name="reportDocument">Document holding the reports of the exams.</param>
        /// <returns>The candidate report XML.</returns>
        private string BuildReportXml(ref XmlDocument reportDocument)
        {
            // The output holds a boundaries element with the close-boundary description first,
            // followed by one candidate element per report.
            XmlDocument outputDocument = new XmlDocument();
            outputDocument.LoadXml("<reportdata></reportdata>");
            XmlElement boundaries = outputDocument.CreateElement("boundaries");
            XmlElement closeBoundary = outputDocument.CreateElement("closeboundary");
            closeBoundary.InnerText = ConstantsFactory.GetConstants().REPORTING_CLOSE_BOUNDARY_DESCRIPTION;
            boundaries.AppendChild(closeBoundary);
            outputDocument.FirstChild.AppendChild(boundaries);

            foreach (XmlNode reportNode in reportDocument.SelectNodes("reports/report"))
            {
                // Each report is reparsed as its own document so that paths starting at report
                // resolve from the root. The XDocument copy supplies the XElement the marker
                // needs.
                XmlDocument report = new XmlDocument();
                report.LoadXml(reportNode.OuterXml);

                XDocument reportXDocument = XDocument.Parse(report.OuterXml);
                XmlElement candidate = outputDocument.CreateElement("candidate");
                outputDocument.FirstChild.AppendChild(candidate);
                // These candidate fields are read without null checks. A missing one throws and
                // aborts the whole GetReports call.
                this.AppendTextElement(candidate, "candidateref", report.SelectSingleNode("report/candidate/reference").InnerText);
                this.AppendTextElement(candidate, "firstname", report.SelectSingleNode("report/candidate/firstname").InnerText);
                this.AppendTextElement(candidate, "lastname", report.SelectSingleNode("report/candidate/lastname").InnerText);
                this.AppendTextElement(candidate, "dateofbirth", report.SelectSingleNode("report/candidate/dateofbirth").InnerText);
                this.AppendTextElement(candidate, "gender", report.SelectSingleNode("report/candidate/gender").InnerText);
                XElement assessment = reportXDocument.XPathSelectElement("report");

                MarkingSpecification markingSpecification = this.m_ExamReader.GetMarkingSpecification(new XDocument(assessment));
                // The marker result is parsed as XML whose root is exam; its attributes carry the
                // scores.
                string markText = this.m_marker.MarkExam(assessment, null, null, markingSpecification).ResultData.ToString();

                XmlDocument result = new XmlDocument();
                result.LoadXml(markText);
                // These six attributes are required, since a missing one throws when .Value is
                // read. markedat and markerversion below are optional and give empty elements.
                this.AppendTextElement(candidate, "score", result.SelectSingleNode("exam/@userMark").Value);
                this.AppendTextElement(candidate, "outof", result.SelectSingleNode("exam/@totalMark").Value);
                this.AppendTextElement(candidate, "percentage", result.SelectSingleNode("exam/@userPercentage").Value);
                this.AppendTextElement(candidate, "grade", result.SelectSingleNode("exam/@grade").Value);
                this.AppendTextElement(candidate, "passmark", result.SelectSingleNode("exam/@passMark").Value);
                this.AppendTextElement(candidate, "passed", result.SelectSingleNode("exam/@passValue").Value);
                this.AppendTextElement(candidate, "markedat", result.SelectSingleNode("exam/@markedat")?.Value);
                this.AppendTextElement(candidate, "markerversion", result.SelectSingleNode("exam/@markerversion")?.Value);

                // Without a closeValue attribute the boundary element is written empty rather than
                // left out.
                XmlNode boundaryNode = result.SelectSingleNode("exam/@closeValue");
                if (boundaryNode == null)
                {
                    this.AppendTextElement(candidate, "boundary", "");
                }
                else
                {
                    this.AppendTextElement(candidate, "boundary", boundaryNode.Value);
                }

                // //item matches items at any depth in the marking result.
                XmlNodeList itemNodes = result.SelectNodes("//item");
                if (itemNodes.Count > 0)
                {
                    foreach (XmlNode itemNode in itemNodes)
                    {
                        string itemId = itemNode.Attributes["id"].Value;
                        string itemVersion = itemNode.Attributes["version"].Value;
                        // The lookup runs on reportNode, which lives in reportDocument rather than
                        // the per-report copy, so the marked flag reaches the caller's document.
                        // Items match on both id and version.
                        XmlNode structureItem = reportNode.SelectSingleNode(".//item[@id='" + itemId + "' and @version='" + itemVersion + "']");

                        if (structureItem != null)
                        {
                            // The attribute is created by the item's own document. Appending it
                            // replaces any existing marked attribute of the same name.
                            XmlAttribute markedAttribute = structureItem.OwnerDocument.CreateAttribute("marked");
                            markedAttribute.Value = "true";

                            try
                            {
                                structureItem.Attributes.Append(markedAttribute);
                            }
                            catch (Exception ex)
                            {
                                // A failure here is logged and the next item is processed.
                                Logger.GetInstance().LogException(ex, "CLocalAdmin: BuildReportXml", "BuildReportXml", 301);
                            }
                        }
                    }
                }

                // Most assessment and centre fields are optional and give empty elements when
                // absent. keycode and datecomplete are always present, because GetReports writes
                // them.
                this.AppendTextElement(candidate, "assessmentname", report.SelectSingleNode("report/name")?.InnerText);
                this.AppendTextElement(candidate, "keycode", reportNode.SelectSingleNode("keycode").InnerText);
                this.AppendTextElement(candidate, "assessmentref", report.SelectSingleNode("report/reference")?.InnerText);
                this.AppendTextElement(candidate, "qualificationname", report.SelectSingleNode("report/qualificationname")?.InnerText);
                this.AppendTextElement(candidate, "qualificationref", report.SelectSingleNode("report/qualificationref")?.InnerText);
                this.AppendTextElement(candidate, "centrename", report.SelectSingleNode("report/centre/name")?.InnerText);
                this.AppendTextElement(candidate, "centreref", report.SelectSingleNode("report/centre/reference")?.InnerText);
                this.AppendTextElement(candidate, "duration", report.SelectSingleNode("report/duration")?.InnerText);
                this.AppendTextElement(candidate, "startdate", report.SelectSingleNode("report/startdate")?.InnerText);
                this.AppendTextElement(candidate, "language", report.SelectSingleNode("report/language")?.InnerText);
                // Always the literal local for reports built here.
                this.AppendTextElement(candidate, "source", "local");
                this.AppendTextElement(candidate, "datecomplete", report.SelectSingleNode("report/datecomplete").InnerText);
            }

            return outputDocument.OuterXml;
        }

        /// <summary>
        /// Appends a child element with the given text to a node.
        /// </summary>
        /// <param name="parent">The node to append the element to.</param>
        /// <param name="name">Name of the new element.</param>
        /// <param name="value">Text of the new element; no text is added when null.</param>
        private void AppendTextElement(XmlNode parent, string name, string value)
        {
            // The element is created by the parent's own document, so the parent must belong to a
            // document.
            XmlElement element = parent.OwnerDocument.CreateElement(name);

            // A null value leaves an empty element; an empty string adds an empty text node.
            if (value != null)
            {
                element.AppendChild(parent.OwnerDocument.CreateTextNode(value));
            }

            parent.AppendChild(element);
        }

        /// <summary>
        /// Updates the duration and reason for changeing the duration and saves it to the local database.
        /// </summary>
        /// <param name="keycode">Keycode of the exam to update the structure xml for.</param>
        /// <param name="duration">The new duration for the exam.</param>
        /// <param name="reason">The reason for updating the duration.</param>
        /// <returns>Returns a string containing status.</returns>
        public string UpdateDurationForExam(string keycode, string duration, string reason)
        {
            string result = string.Empty;

            try
            {
                string xmlStructure = this.m_Data.GetDecryptedStructureXml(keycode);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlStructure);
                // This method looks for an assessment root. If there is no assessment/duration
                // node, nothing is saved and a non-fatal result is returned.
                XmlNode durationNode = doc.SelectSingleNode("assessment/duration");

                if (durationNode != null)
                {
                    // The units attribute is forced to mins whether or not it exists, so the
                    // duration text is read as minutes.
                    XmlNode unitAttrib = durationNode.SelectSingleNode("@units");

                    if (unitAttrib != null)
                    {
                        unitAttrib.Value = "mins";
                    }
                    else
                    {
                        XmlAttribute attribute = doc.CreateAttribute("units");
                        attribute.Value = "mins";
                        durationNode.Attributes.Append(attribute);
                    }

                    // The text is stored without validation; for example, passing 90 stores 90
                    // with units mins.
                    doc.SelectSingleNode("assessment/duration").InnerText = duration;
                    // assessment/reason must exist, otherwise this throws and nothing is saved,
                    // which is reported as DataSaveError.
                    doc.SelectSingleNode("assessment/reason").InnerText = reason;
                    // The lock object comes from m_Data, so this write is serialized with any
                    // other code that holds the same StructureLock.
                    object structureLock = this.m_Data.StructureLock;
                    bool lockAquired = false;
                    try
                    {
                        // The ref flag records whether the lock was really taken, so the finally
                        // block releases it only in that case.
                        System.Threading.Monitor.Enter(structureLock, ref lockAquired);
                        // The structure is re-encrypted with the same key before storage, matching
                        // what GetDecryptedStructureXml reads back.
                        this.m_Data.UpdateStructureXml(keycode, this.m_encryption.Encrypt(doc.OuterXml, this.m_EncryptionPasswordForLocalData, true));
                    }
                    finally
                    {
                        if (lockAquired) System.Threading.Monitor.Exit(structureLock);
                    }

                    result = this.m_helperMethods.BuildSuccessfulResult("<result>Duration successfully changed!</result>");
                }
                else
                {
                    // The code -1 goes to the caller in the non-fatal return.
                    result = this.m_helperMethods.BuildNonFatalFullReturn("Could not change duration", -1);
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CDataAdaptor: UpdateDurationForExam", "UpdateDurationForExam", 253);
                throw new CCoreException(EErrorCodes.DataSaveError);
            }

            return result;
        }

        /// <summary>
        /// Decodes and decrypts an encoded exam structure.
        /// </summary>
        /// <param name="content">The content to decode and decrypt.</param>
        /// <returns>Returns the decoded and decrypted XML.</returns>
        private string ProcessExamStructure(string content)
        {
            int start = default(int), end = default(int);
            string content1 = default(string);

            try
            {
                XmlDocument doc = new XmlDocument();

                // If either marker is missing, IndexOf gives -1, the Substring arithmetic fails,
                // and the catch reports UnderlyingServiceError.
                start = content.IndexOf(this.m_LocalDataStartNode);
                end = content.IndexOf(this.m_LocalDataEndNode);

                // The length works out to end - start + end marker length, so the cut runs from
                // the start marker through the end marker inclusive. With ab<S>XYZ<E>cd and
                // three-character markers: start=2, end=8, length 13-2-5+3=9, giving <S>XYZ<E>,
                // which becomes XYZ once the markers are replaced.
                content1 = content.Substring(start, content.Length - start - (content.Length - end) + this.m_LocalDataEndNode.Length).Replace(this.m_LocalDataStartNode, "");
                content1 = content1.Replace(this.m_LocalDataEndNode, "");
                // The decrypted text is wrapped back in the markers so it parses as one element.
                // Any occurrence of a marker inside the section was removed by Replace above.
                doc.LoadXml(this.m_LocalDataStartNode + this.m_encryption.Decrypt(content1, this.m_EncryptionPasswordForLocalData, true) + this.m_LocalDataEndNode);

                // The text before the start marker and after the end marker is kept as it is; for
                // the example, ab + decrypted element + cd.
                return content.Substring(0, start) + doc.InnerXml + content.Substring(end + this.m_LocalDataEndNode.Length);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CDataAdaptor: ProcessExamStructure", "ProcessExamStructure", 2);
                throw new CCoreException(EErrorCodes.UnderlyingServiceError);
            }
        }

        /// <summary>
        /// Sets a new state for an Exam.
        /// </summary>
        /// <param name="keyCode">Exam keycode.</param>
        /// <param name="newState">The new state for the exam, based on the EExamState.</param>
        public void setExamState(string keyCode, int newState)
        {
            this.m_Data.SetExamState(keyCode, newState);
        }

        /// <summary>
        /// Copies exams to USB.
        /// </summary>
        /// <param name="source">Source directory in the local storage.</param>
        /// <param name="destination">Destination directory in the USB memory stick.</param>
        /// <param name="Overwrite">Whether to overwrite existing files in the USB stick.</param>
        /// <param name="format">Whether to format the USB stick before copying.</param>
        public void CopyExamsToUsb(DirectoryInfo source, DirectoryInfo destination, bool Overwrite, bool format)
        {
            List<DirectoryInfo> dirInfo = new List<DirectoryInfo>();
            List<FileInfo> fileInfo = new List<FileInfo>();
            int i = 0;

            // The destination's root name is used both to name the copied client log and to check
            // whether the stick is still present after a failure.
            string ipAddress = destination.Root.Name;

            try
            {
                // FormatUsb also deletes the destination folder itself. The directory pass below
                // recreates it, because the source root maps to the destination path.
                if (format) { FormatUsb(destination); }
                dirInfo.Add(source);


                // total is taken while the list holds only the source, so during the scan it stays
                // 1 while current climbs.
                int total = dirInfo.Count;

                // The list works as a queue: subfolders are appended while the index walks
                // forward, giving a breadth-first scan of the whole tree.
                while (i < dirInfo.Count)
                {
                    DirectoryInfo[] moreDirInfo = dirInfo[i].GetDirectories("*.*");
                    for (int j = 0; j < moreDirInfo.Length; j++)
                    {
                        DirectoryInfo info = moreDirInfo[j];
                        dirInfo.Add(info);
                    }

                    FileInfo[] coreFileInfo = dirInfo[i].GetFiles("*.*");

                    for (int j = 0; j < coreFileInfo.Length; j++)
                    {
                        FileInfo info = coreFileInfo[j];
                        fileInfo.Add(info);
                    }
                    i++;
                    reportCopyingProgress(total, i, "copying files information");
                }

                i = 0;
                total = dirInfo.Count;
                foreach (DirectoryInfo info in dirInfo)
                {
                    i++;
                    if (info.Exists)
                    {
                        // The relative path comes from cutting the source prefix. For example,
                        // source C:\Data and folder C:\Data\K1\img with destination E:\Exams give
                        // E:\Exams\\K1\img.
                        string overVersion = destination.FullName + @"\" + info.FullName.Remove(0, source.FullName.Length);

                        if (!Directory.Exists(overVersion))
                        {
                            Directory.CreateDirectory(overVersion);
                        }
                    }
                    reportCopyingProgress(total, i, "checking directories");
                }

                i = 0;
                total = fileInfo.Count;
                foreach (FileInfo info in fileInfo)
                {
                    i++;
                    if (info.Exists)
                    {
                        if (info.Name == "ClientLogs.txt")
                        {
                            string overVersion = destination.FullName + @"\" + string.Join("_", ipAddress.Split(Path.GetInvalidFileNameChars(), StringSplitOptions.RemoveEmptyEntries)) + "@ClientLogs.txt";
                            if (!File.Exists(overVersion))
                            {
                                info.CopyTo(overVersion, true);
                            }
                        }

                        string update = destination.FullName + @"\" + info.FullName.Remove(0, source.FullName.Length);

                        // With Overwrite off, files already on the stick are kept.
                        if (Overwrite)
                        {
                            info.CopyTo(update, true);
                        }
                        else if (!File.Exists(update))
                        {
                            info.CopyTo(update, true);
                        }

                        // The name match is exact and case-sensitive. This edit also runs when the
                        // existing copy was kept, so the stick's book file is changed either way.
                        if (info.Name == "masterBook.bookx")
                        {
                            XmlDocument doc = new XmlDocument();
                            try
                            {
                                doc.Load(update);
                                ((XmlElement)doc.SelectSingleNode("//transfer")).SetAttribute("started", "false");
                                doc.Save(update);
                            }
                            catch (Exception ex)
                            {
                                Logger.GetInstance().LogException(ex, "masterBook.bookx", "masterBook.bookx", 53);
                            }
                            finally
                            {
                                doc = null;
                            }
                        }

                    }

                    reportCopyingProgress(total, i, "copying files");
                }

            }
            catch (Exception e)
            {
                // Any failure in scanning or copying ends the whole copy. The detector check on
                // the root decides whether the error is reported as a full stick or as a missing
                // file.
                Logger.GetInstance().LogException(e, "masterBook.bookx", "masterBook.bookx", 53);
                if (!USBMemoryStickDetector.DetectMemoryStick.Detect(ipAddress))
                {
                    if (this.m_ReportError != null)
                    {
                        CCoreException exception = new CCoreException(EErrorCodes.USBMemoryStickFullError);
                        this.m_ReportError(this.m_helperMethods.BuildMemoryStickErrorReturn(exception.Message, (int)EServiceErrorMap.USBMemoryStickFullError));
                    }
                }
                else
                {
                    if (this.m_ReportError != null)
                    {
                        CCoreException exception = new CCoreException(EErrorCodes.FileNotFound);
                        this.m_ReportError(this.m_helperMethods.BuildNonFatalFullReturn(exception.Message, (int)EServiceErrorMap.FileNotFound));
                    }
                }
                // A final report of 0 of 0 is sent after an error.
                this.reportCopyingProgress(0, 0, "copying files");
            }
        }

        /// <summary>
        /// Formats a USB memory stick.
        /// </summary>
        /// <param name="source">Source directory in the USB memory stick.</param>
        public void FormatUsb(DirectoryInfo source)
        {
            List<DirectoryInfo> dirInfo = new List<DirectoryInfo>();
            List<FileInfo> fileInfo = new List<FileInfo>();

            int i = 0;

            // A null or missing folder throws here. Inside CopyExamsToUsb the outer catch handles
            // it.
            if (source == null)
            {
                throw new CCoreException(EErrorCodes.FileNotFound);

            }
            if (!source.Exists)
            {
                throw new CCoreException(EErrorCodes.FileNotFound);
            }

            dirInfo.Add(source);

            // The same breadth-first scan as in CopyExamsToUsb collects every folder and file
            // before any deletion.
            for (; i < dirInfo.Count; i++)
            {
                DirectoryInfo[] moreDirInfo = dirInfo[i].GetDirectories("*.*");

                for (int j = 0; j < moreDirInfo.Length; j++)
                {
                    DirectoryInfo info = moreDirInfo[j];
                    dirInfo.Add(info);
                }

                FileInfo[] coreFileInfo = dirInfo[i].GetFiles("*.*");

                for (int j = 0; j < coreFileInfo.Length; j++)
                {
                    FileInfo info = coreFileInfo[j];
                    fileInfo.Add(info);
                }

            }

            int progress = 0;
            int total = fileInfo.Count;

            // Files are deleted one by one, so a locked file is logged and skipped without
            // stopping the rest.
            foreach (FileInfo info in fileInfo)
            {
                try
                {
                    if (info.Exists) { info.Delete(); }
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogException(ex, "FormatUsb", "FormatUsb", 43);
                }

                progress++;
                reportCopyingProgress(total, progress, "deleting files");
            }

            progress = 0;
            total = dirInfo.Count;

            // The first entry is the root itself, so its recursive delete takes everything
            // beneath. Failures on later entries are logged and the loop goes on.
            foreach (DirectoryInfo info in dirInfo)
            {
                try
                {
                    if (info.Exists) { info.Delete(recursive: true); }
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogException(ex, "FormatUsb", "FormatUsb", 57);
                }
                progress++;
                reportCopyingProgress(total, progress, "deleting directories");
            }
        }

        /// <summary>
        /// Reports copy progress.
        /// </summary>
        /// <param name="total">Total file transfer and directory creation operations.</param>
        /// <param name="current">Total file transfer and directory creation operations completed.</param>
        /// <param name="attempts">Whether a copy or directory creation operation, should be "count files", "checking directories" or "copying files".</param>
        public void reportCopyingProgress(long total, long current, string attempts)
        {
            StringBuilder innerBuilder = new StringBuilder();
            // The counts are formatted with the current culture before being placed in the
            // template.
            innerBuilder.AppendFormat(this.m_ProgressStringTemplate, total.ToString(), current.ToString(), attempts);
            if (this.m_ReportProgress != null)
            {
                // The text complete yields a non-fatal Incorrect state. return with the
                // FileNotFound code instead of progress. None of the calls in this class pass that
                // text.
                if (attempts == "complete")
                {
                    this.m_ReportProgress(this.m_helperMethods.BuildNonFatalFullReturn("Incorrect state.", (int)EServiceErrorMap.FileNotFound));
                }
                else
                {
                    this.m_ReportProgress(this.m_helperMethods.BuildSuccessfulResult(innerBuilder.ToString()));
                }
            }
        }

        /// <summary>
        /// Disposes the local data access.
        /// </summary>
        public void Dispose()
        {
            // Disposes the injected data object. Any other holder of the same instance loses it
            // too.
            if (this.m_Data != null)
            {
                this.m_Data.Dispose();
            }
        }

        #endregion
    }
}
