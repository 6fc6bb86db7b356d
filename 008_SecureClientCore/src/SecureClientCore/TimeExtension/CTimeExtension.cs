/*
 * Applies a temporary exam time extension, read from a results document, to an exam's locally
 * stored, encrypted structure XML. ProcessExamTimingData is the entry point: it records the
 * keycode and reads the decrypted structure from the data store. If the exam's timing is
 * extendable, UpdateExamTimingData then rewrites the extension time, the section extensions, the
 * expected end time and the break allowances, and saves the re-encrypted XML. applyExtensionTime
 * then adds minutes to the scheduled duration, and in section mode to each remaining section,
 * saves the structure again and records the extension minutes in the store. Both saves run under
 * the store's StructureLock, and the structure is re-read between them, so the steps must run in
 * this order.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using SecureClientCore.Model;

namespace SecureClientCore.TimeExtension
{
    /// <summary>
    /// Holds per-exam state (the current keycode, a cached stored extension and the last requested
    /// extension) between calls, so one instance tracks the exam most recently passed to
    /// ProcessExamTimingData.
    /// </summary>
    public class CTimeExtension : ITimeExtension
    {
        /// <summary>
        /// Data store that supplies the decrypted structure XML, receives the re-encrypted
        /// structure and holds the stored extension minutes.
        /// </summary>
        private readonly SecureClientCore.Data.IData m_data;
        private readonly Surpass.Common.Encryption.FenreLia.Encryption m_encryptor;
        private readonly SecureClient.Common.ILogger m_logger;
        /// <summary>
        /// Literal start and end tags of the local data element. getLocalDataNode finds them by
        /// exact text, so a start tag carrying attributes or whitespace would not match.
        /// </summary>
        private readonly string m_LocalDataStartNode     = "<ZALNOLIALocalData>";
        private readonly string m_LocalDataEndNode       = "</ZALNOLIALocalData>";
        /// <summary>
        /// Password passed to every Encrypt and Decrypt call in this class.
        /// </summary>
        private readonly string m_encryptionPasswordForLocalData;


        /// <summary>
        /// Numeric values compared with CandidateBreak.ScheduledBreakType; only Pooled selects the
        /// single pooled-time update in extendCandidateBreakDuration.
        /// </summary>
        private enum EScheduledBreakType
        {
            Fixed = 0,
            Pooled = 1,
        }

        private enum ECandidateBreakExtraDurationType
        {
            Minutes = 0,
            Percentage = 1
        }
        /// <summary>
        /// Values written into the BreakType attribute of CandidateBreak nodes: 0 selects the
        /// scheduled break node and 1 the unscheduled one.
        /// </summary>
        private enum ECandidateBreakType
        {
            ScheduledBreak = 0,
            UnscheduledBreak = 1
        }

        // Start with a null extension time to make sure we don't extend time before we know what we loaded.
        private int? m_extensionTime = null;

        /// <summary>
        /// Lazily loads the stored extension for m_keycode. A cached zero counts as "not loaded",
        /// so while the stored value is 0 every read queries the data store again.
        /// </summary>
        private int ExtensionTime
        {
            get
            {
                if (!m_extensionTime.HasValue || m_extensionTime.Value == 0)
                {
                    m_extensionTime = m_data.GetExamExtensionTime(m_keycode);
                }

                return m_extensionTime.Value;
            }
        }

        /// <summary>
        /// Last TempExtendTime value parsed from results data. It is not cleared between calls, so
        /// a call with extendTimeOnDownloadExam set reuses the value from an earlier call.
        /// </summary>
        private double m_newExtensionTime = 0.0;
        private string m_keycode = null;

        #region Constructors
        /// <summary>
        /// Only stores the collaborators; no keycode is known until ProcessExamTimingData runs.
        /// </summary>
        public CTimeExtension(SecureClientCore.Data.IData data, Surpass.Common.Encryption.FenreLia.Encryption encryption, string encryptionPasswordForLocalData, SecureClient.Common.ILogger logger)
        {
            this.m_data = data;
            m_encryptor = encryption;
            m_logger = logger;
            m_encryptionPasswordForLocalData = encryptionPasswordForLocalData;
        }
        #endregion

        #region General methods
        /// <summary>
        /// Returns false only when the store has no structure XML for the keycode; every other path
        /// returns true, whether or not any time was added. Validation failures further down throw
        /// CCoreException instead.
        /// </summary>
        public bool ProcessExamTimingData(string keycode, XmlDocument resultsData, bool extendTimeOnDownloadExam = false)
        {
            // A new keycode drops the cached stored extension so that ExtensionTime reloads it for
            // this exam.
            if (m_keycode != keycode)
            {
                m_extensionTime = null;
            }
            m_keycode = keycode;
            string xmlData = m_data.GetDecryptedStructureXml(keycode);
            // Results data is only read when not extending on download; otherwise
            // m_newExtensionTime keeps its previous value.
            if (extendTimeOnDownloadExam == false && resultsData != null)
            {
                m_newExtensionTime = GetNewExtensionTime(resultsData);
            }
            if (!string.IsNullOrEmpty(xmlData))
            {
                bool TimeUpdated = false;
                if (extendTimeOnDownloadExam == false && resultsData != null)
                {
                    // The structure is re-read after UpdateExamTimingData because that method may
                    // have saved a changed version, and applyExtensionTime must start from the
                    // saved one.
                    TimeUpdated = UpdateExamTimingData(keycode, resultsData, xmlData);
                    xmlData = m_data.GetDecryptedStructureXml(keycode);
                }
                // If the section extensions were just rewritten, the whole new extension is added
                // to the scheduled duration.
                if (m_newExtensionTime > 0 && TimeUpdated)
                {
                    applyExtensionTime(keycode, m_newExtensionTime, m_newExtensionTime, xmlData);
                }
                else if (m_newExtensionTime > 0)
                {
                    double IncrementExtensionTime = m_newExtensionTime - ExtensionTime;

                    if (m_newExtensionTime > ExtensionTime)
                    {
                        applyExtensionTime(keycode, m_newExtensionTime, IncrementExtensionTime, xmlData);
                    }

                }
            }
            else
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns 0 when the TempExtendTime node is missing or empty, or when its text fails to
        /// parse in the current culture, because TryParse writes 0 to its out value on failure. The
        /// XPath searches the whole document and uses the first match.
        /// </summary>
        public double GetNewExtensionTime(XmlNode resultData)
        {
            double newExtensionTime = 0.0;
            var tempExtendTimeNode = resultData.SelectSingleNode(@"//TempExtendTime");
            if (tempExtendTimeNode != null)
            {
                if (!String.IsNullOrEmpty(tempExtendTimeNode.InnerText))
                {
                    double.TryParse(tempExtendTimeNode.InnerText, out newExtensionTime);
                }
            }

            return newExtensionTime;
        }
        #endregion
        #region Exam Extension Time

        /// <summary>
        /// Adds minutes to DurationScheduledMins inside the first Duration element found anywhere
        /// in the document. Example: 90 plus 15 gives "105". The existing value must parse as an
        /// int, otherwise int.Parse throws. The new value is formatted with the current culture.
        /// </summary>
        public void SetScheduledDuration(double newTimeExtension, XDocument structureXmlDocument)
        {
            var durationNode = structureXmlDocument.Descendants("Duration").FirstOrDefault();
            if (durationNode == null)
            {
                m_logger.LogCriticalError("Could not find duration node while applying extension time. " + (structureXmlDocument != null ? structureXmlDocument.ToString() : null), "SecureClientCore.Prerequisites", "SecureClientCore", 753);
                throw new CCoreException(EErrorCodes.FailedCritically);
            }

            var d1 = durationNode.Element("DurationScheduledMins");
            if (d1 == null)
            {
                m_logger.LogCriticalError("Could not find duration node while applying extension time. " + (structureXmlDocument != null ? structureXmlDocument.ToString() : null), "SecureClientCore.Prerequisites", "SecureClientCore", 817);
                throw new CCoreException(EErrorCodes.FailedCritically);
            }

            
            // The sum is a double, so a fractional extension writes a fractional value into this
            // element.
            int currentScheduledMins = int.Parse(d1.Value);
            d1.Value = string.Format("{0}", currentScheduledMins + newTimeExtension);

        }

        /// <summary>
        /// extensionTimeToAdd is the total recorded in the store and is truncated to whole minutes
        /// there; scheduleDurationToAdd is what is actually added to the durations.
        /// </summary>
        private void applyExtensionTime(string keycode, double extensionTimeToAdd, double scheduleDurationToAdd, string xmlData)
        {
            var structureXmlDocument = XDocument.Parse(xmlData);

            // The TempExtendTime attribute on the local data element is only checked for presence
            // here; its value is not read.
            var examAssessment = structureXmlDocument.Descendants(@"ZALNOLIALocalData").FirstOrDefault();
            if (examAssessment == null)
            {
                m_logger.LogCriticalError("Could not find Exam within assessment xml while applying extension time\n" + (structureXmlDocument != null ? structureXmlDocument.ToString() : null), "SecureClientCore.Prerequisites", "SecureClientCore", 761);
                throw new CCoreException(EErrorCodes.FailedCritically);
            }

            var tempExtendTimeAttribute = examAssessment.Attribute("TempExtendTime");

            if (tempExtendTimeAttribute == null)
            {
                m_logger.LogCriticalError("Could not find TempExtendTime within Exam xml while applying extension time\n" + (structureXmlDocument != null ? structureXmlDocument.ToString() : null), "SecureClientCore.Prerequisites", "SecureClientCore", 818);
                throw new CCoreException(EErrorCodes.FailedCritically);
            }

            SetScheduledDuration(scheduleDurationToAdd, structureXmlDocument);

            // In section duration mode, the added minutes are also split over the sections that
            // have not yet been taken.
            if (GetDurationMode(structureXmlDocument) == DurationMode.Section)
            {
                var assementDetails = structureXmlDocument.Descendants(@"AssessmentDetails").FirstOrDefault();
                var allSections = Surpass.Common.Utility.Xml.XmlSeralisation.XmlSerialisation
                    .Deserialize<CAssessment>(assementDetails.ToString());

                setDurationToRemainingSections(scheduleDurationToAdd, assementDetails, allSections);
            }

            // The encrypted structure is saved under the store's lock, the same lock
            // UpdateExamTimingData holds for its save.
            lock (m_data.StructureLock)
            {
                m_data.UpdateStructureXml(keycode, m_encryptor.Encrypt(structureXmlDocument.ToString(), m_encryptionPasswordForLocalData, true));
            }

            // The stored extension is updated only after the structure has been saved, so a
            // failure above leaves the stored value unchanged.
            m_data.SetExamExtensionTimeMin(keycode, (int)extensionTimeToAdd);
        }

        /// <summary>
        /// Splits timeToAdd evenly across the remaining sections and rounds each section up
        /// separately. Example: 10 minutes over 3 sections gives 3.33 each; a section with Duration
        /// 20 and durationSchedule "30" becomes durationInEffect 24 and durationSchedule 34.
        /// Because each share is rounded up, the three sections gain 12 minutes in total rather
        /// than 10.
        /// </summary>
        private void setDurationToRemainingSections(double timeToAdd, XElement assementDetails, CAssessment allSections)
        {
            var remainingSections = allSections.GetRemainingSections();
            // Returning early when no sections remain avoids dividing by zero.
            if (allSections.NumberOfRemainingSections == 0)
            {
                return;
            }
            var timeToAddToEachSection = timeToAdd / allSections.NumberOfRemainingSections;

            remainingSections.ForEach(s =>
            {
                var remaingSectionId = s.Id;
                // Matches the XML section to the deserialized section by comparing its sectionId
                // attribute text with the Id's string form.
                var correspondingSectionInStructure = assementDetails
                    .Descendants("section")
                    .FirstOrDefault(a =>
                    {
                        return a.Attribute("sectionId").Value == remaingSectionId.ToString();
                    });


                // durationInEffect is based on the deserialized Duration, while durationSchedule
                // is based on its own current attribute value, so the two can differ after the
                // update.
                var updatedScheduledDuration = (int)Math.Ceiling(s.Duration + timeToAddToEachSection);

                var scheduledDurationAttribute = correspondingSectionInStructure.Attribute("durationSchedule");
                // durationSchedule is parsed with the invariant culture, so a decimal point in it
                // is read the same way in every locale.
                var updatedDuration = (int)Math.Ceiling(double.Parse(scheduledDurationAttribute.Value, System.Globalization.CultureInfo.InvariantCulture) + timeToAddToEachSection);

                correspondingSectionInStructure.Attribute("durationInEffect").Value = updatedScheduledDuration.ToString();
                scheduledDurationAttribute.Value = updatedDuration.ToString();
            });
        }

        /// <summary>
        /// Enum.Parse matches the DurationMode text by name and is case-sensitive; text that names
        /// no member throws ArgumentException.
        /// </summary>
        public DurationMode GetDurationMode(XDocument structureXmlDocument)
        {
            var durationMode = structureXmlDocument.Descendants("DurationMode").FirstOrDefault();

            if (durationMode == null)
            {
                m_logger.LogCriticalError("Could not find node 'DurationMode' \n" + (structureXmlDocument != null ? structureXmlDocument.ToString() : null), "SecureClientCore.Prerequisites", "SecureClientCore", 819);
                throw new CCoreException(EErrorCodes.FailedCritically);
            }

            return (DurationMode)Enum.Parse(typeof(DurationMode), durationMode.Value);
        }

        #endregion
        #region Exam Extension times 

        /// <summary>
        /// Does nothing and returns false unless ExtendableExamTiming is exactly "true". Otherwise
        /// it validates every required results value, throws CCoreException on the first one that
        /// is missing or unparsable, rewrites the timing and break data and saves it. It returns
        /// true only when the section extensions were recalculated.
        /// </summary>
        private bool UpdateExamTimingData(string keycode, XmlDocument resultData, string xmlData)
        {
            bool TimeUpdated = false;
            var localData = new XmlDocument();
            localData.LoadXml(xmlData);
            XmlNode ExtendableExamTimingNode = localData.SelectSingleNode("//ExtendableExamTiming");

            if (ExtendableExamTimingNode != null && ExtendableExamTimingNode.InnerText == "true")
            {
                int TempExtendTimeInt;
                XmlNode TempExtendTimeNode = resultData.SelectSingleNode("//TempExtendTime");
                if (TempExtendTimeNode == null || string.IsNullOrEmpty(TempExtendTimeNode.InnerText))
                {
                    m_logger.LogCriticalError("TempExtendTime Value which is either missing or invalid:\n" + resultData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 329);
                    throw new CCoreException(EErrorCodes.FailedCritically);
                }
                if (!int.TryParse(TempExtendTimeNode.InnerText, out TempExtendTimeInt))
                {
                    m_logger.LogCriticalError("TempExtendTime Value which is either missing or invalid:\n" + resultData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 820);
                    throw new CCoreException(EErrorCodes.FailedCritically);
                }

                DateTime ExpectedEndTime;
                XmlNode ExpectedEndTimeNode = resultData.SelectSingleNode("//ExpectedEndTime");
                if (ExpectedEndTimeNode == null || string.IsNullOrEmpty(ExpectedEndTimeNode.InnerText))
                {
                    m_logger.LogCriticalError("ExpectedEndTime Value which is either missing or invalid:\n" + resultData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 821);
                    throw new CCoreException(EErrorCodes.FailedCritically);
                }
                if (!DateTime.TryParse(ExpectedEndTimeNode.InnerText, out ExpectedEndTime))
                {
                    m_logger.LogCriticalError("ExpectedEndTime Value which is either missing or invalid:\n" + resultData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 822);
                    throw new CCoreException(EErrorCodes.FailedCritically);
                }

                // This local variable shadows the ExtensionTime property. It holds the value
                // stored in the structure XML, which becomes 0 if that text does not parse.
                int ExtensionTime;
                int.TryParse(localData.SelectSingleNode("//ExtensionTime").InnerText, out ExtensionTime);
                // The new extension is written even when it is not larger than the old one; only
                // the section recalculation depends on the comparison.
                localData.SelectSingleNode("//ExtensionTime").InnerText = TempExtendTimeInt.ToString();
                if (TempExtendTimeInt > ExtensionTime)
                {
                    extendSectionLevelDuration(localData, getTotalSectionDuration(localData), TempExtendTimeInt);
                    TimeUpdated = true;
                }
                localData.SelectSingleNode("//ExpectedEndTime").InnerText = ExpectedEndTime.ToString("yyyy-MM-dd HH:mm:ss");

                // The ZALNOLIALocalData content is itself encrypted, so it is decrypted into a
                // separate document before its end times are set.
                XmlDocument structure = getLocalDataNode(xmlData);

                structure.SelectSingleNode("//ExpectedEndTime").InnerText = ExpectedEndTime.ToString("yyyy-MM-dd HH:mm:ss");
                // ExamEndTime is stored as minutes since midnight. Example: an expected end of
                // 14:30 gives "870".
                structure.SelectSingleNode("//ExamEndTime").InnerText = ExpectedEndTime.TimeOfDay.TotalMinutes.ToString();
                // The ResultWrite content of the decrypted local data is re-encrypted and stored
                // in the ResultWrite node of the outer document, which is the document saved
                // below.
                localData.SelectSingleNode("//ResultWrite").InnerText = m_encryptor.Encrypt(structure.SelectSingleNode("//ResultWrite").InnerXml, m_encryptionPasswordForLocalData, true);

                XmlNode CandidateBreakDurationNode = resultData.SelectSingleNode("//CandidateBreakDuration");
                if (CandidateBreakDurationNode == null || string.IsNullOrEmpty(CandidateBreakDurationNode.InnerText))
                {
                    m_logger.LogCriticalError("CandidateBreakDuration Value which is either missing or invalid:\n" + resultData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 823);
                    throw new CCoreException(EErrorCodes.FailedCritically);
                }
                if (!int.TryParse(CandidateBreakDurationNode.InnerText, out int CandidateBreakDurationInt))
                {
                    m_logger.LogCriticalError("CandidateBreakDuration Value which is either missing or invalid:\n" + resultData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 608);
                    throw new CCoreException(EErrorCodes.FailedCritically);
                }

                XmlNode CandidateBreakExtraDurationNode = resultData.SelectSingleNode("//CandidateBreakExtraDuration");
                if (CandidateBreakExtraDurationNode == null || string.IsNullOrEmpty(CandidateBreakExtraDurationNode.InnerText))
                {
                    m_logger.LogCriticalError("CandidateBreakExtraDuration Value which is either missing or invalid:\n" + resultData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 341);
                    throw new CCoreException(EErrorCodes.FailedCritically);
                }
                if (!int.TryParse(CandidateBreakExtraDurationNode.InnerText, out int CandidateBreakExtraDurationInt))
                {
                    m_logger.LogCriticalError("CandidateBreakExtraDuration Value which is either missing or invalid:\n" + resultData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 304);
                    throw new CCoreException(EErrorCodes.FailedCritically);
                }

                XmlNode LowestCandidateBreakDurationNode = resultData.SelectSingleNode("//LowestCandidateBreakDuration");
                if (LowestCandidateBreakDurationNode == null || string.IsNullOrEmpty(LowestCandidateBreakDurationNode.InnerText))
                {
                    m_logger.LogCriticalError("CandidateBreakDuration Value which is either missing or invalid:\n" + resultData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 824);
                    throw new CCoreException(EErrorCodes.FailedCritically);
                }
                if (!int.TryParse(LowestCandidateBreakDurationNode.InnerText, out int LowestCandidateBreakDurationInt))
                {
                    m_logger.LogCriticalError("CandidateBreakDuration Value which is either missing or invalid:\n" + resultData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 26);
                    throw new CCoreException(EErrorCodes.FailedCritically);
                }

                // The break values are passed in order as the scheduled duration mode flag, the
                // extra amount and the value added to the maximum number of unscheduled breaks.
                extendCandidateBreakDuration(localData, CandidateBreakDurationInt, CandidateBreakExtraDurationInt, LowestCandidateBreakDurationInt);

                // The outer document is saved whenever extendable timing applies, even if
                // TimeUpdated stays false.
                lock (m_data.StructureLock)
                {
                    m_data.UpdateStructureXml(keycode, m_encryptor.Encrypt(localData.OuterXml, m_encryptionPasswordForLocalData, true));
                }
            }

            return TimeUpdated;
        }

        /// <summary>
        /// Sums the Minutes attributes of all SectionDurations/Duration nodes and silently skips
        /// any that are missing or not integers. Example: 30 and 45 give 75.
        /// </summary>
        private int getTotalSectionDuration(XmlDocument localData)
        {
            int totalSectionDuration = 0;
            foreach (XmlNode sectionNode in localData.SelectNodes("//SectionDurations/Duration"))
            {
                var sectionDuration = sectionNode.Attributes["Minutes"];
                if (sectionDuration != null && int.TryParse(sectionDuration.InnerText, out int sectionDurationInt))
                {
                    totalSectionDuration += sectionDurationInt;
                }
            }
            return totalSectionDuration;
        }

        /// <summary>
        /// Sets each section's ExtensionTime attribute to its share of the total extension, in
        /// proportion to its minutes and rounded half away from zero. Example: total 75 and
        /// extension 15 give a ratio of 0.2, so a 30-minute section gets 6 and a 45-minute section
        /// gets 9. A total of zero or less leaves every section unchanged.
        /// </summary>
        private void extendSectionLevelDuration(XmlDocument localData, int ExamDuration, int TempExtendTimeInt)
        {
            if (ExamDuration <= 0)
            {
                return;
            }
            var ratioToExtend = Convert.ToSingle(TempExtendTimeInt) / Convert.ToSingle(ExamDuration);

            foreach (XmlNode sectionNode in localData.SelectNodes("//SectionDurations/Duration"))
            {
                var sectionDuration = sectionNode.Attributes["Minutes"];
                if (sectionDuration != null && !String.IsNullOrEmpty(sectionDuration.InnerText))
                {
                    int sectionDurationInt = 0;
                    // Unlike getTotalSectionDuration, which skips bad values, a non-empty Minutes
                    // value that does not parse throws here.
                    if (!int.TryParse(sectionDuration.InnerText, out sectionDurationInt))
                    {
                        m_logger.LogCriticalError("Could not parse section duration value:\n" + localData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 825);
                        throw new CCoreException(EErrorCodes.FailedCritically);
                    }

                    var extendedSectionTime = Convert.ToInt32(Math.Round(sectionDurationInt * ratioToExtend, MidpointRounding.AwayFromZero));
                    var extendedSectionAttribute = sectionNode.Attributes["ExtensionTime"];
                    // Only sections that already carry a non-empty ExtensionTime attribute are
                    // updated.
                    if (extendedSectionAttribute != null && !String.IsNullOrEmpty(extendedSectionAttribute.InnerText))
                    {
                        extendedSectionAttribute.InnerText = extendedSectionTime.ToString();
                    }
                }
            }
        }
        /// <summary>
        /// candidateBreakScheduledDuration acts as a mode switch: at zero, examExtendedBy is a
        /// number of extra minutes; otherwise it is a percentage of the original time.
        /// </summary>
        private void extendCandidateBreakDuration(XmlDocument localData, int candidateBreakScheduledDuration, int examExtendedBy, int expectedMinimumBreakDuration)
        {
            var scheduledBreakModel = getBreakTypeModel(localData, ECandidateBreakType.ScheduledBreak);

            if (scheduledBreakModel != null && scheduledBreakModel.ScheduledBreakType == (int)EScheduledBreakType.Pooled)
            {
                // Example in percentage mode: an original pooled time of 20 with 25 gives ceil(20
                // × 25 / 100) = 5, so OriginalBreakPooledTime becomes 25. In minutes mode the
                // extra amount is added unchanged.
                var extraCandidateBreakTime = candidateBreakScheduledDuration == 0 ? examExtendedBy : (int)Math.Ceiling((decimal)scheduledBreakModel.OriginalBreakPooledTime * Convert.ToDecimal(examExtendedBy) / 100);
                updateBreakNode(localData, ECandidateBreakType.ScheduledBreak, "//OriginalBreakPooledTime", (scheduledBreakModel.OriginalBreakPooledTime + extraCandidateBreakTime).ToString());
            }

            // For scheduled breaks that are not pooled, every PooledBreakTime node in the document
            // is rebased from its TempExtendTime value.
            if (scheduledBreakModel != null && scheduledBreakModel.ScheduledBreakType != (int)EScheduledBreakType.Pooled)
            {
                int totalPooledBreakExtraTime = 0;
                var nonUnscheduledBreaks = localData.SelectNodes("//PooledBreakTime");

                // The first pass sums TempExtendTime over all nodes so that extra minutes can be
                // shared out in proportion; any missing or non-integer value throws.
                foreach (XmlNode node in nonUnscheduledBreaks)
                {
                    var totalPooledBreakExtraTimeAttribute = node.Attributes["TempExtendTime"];

                    if (totalPooledBreakExtraTimeAttribute == null || String.IsNullOrEmpty(totalPooledBreakExtraTimeAttribute.InnerText))
                    {
                        m_logger.LogCriticalError("Could not verify pooled break temporary extend time:" + localData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 826);
                        throw new CCoreException(EErrorCodes.FailedCritically);
                    }

                    int TotalPooledBreakExtraTime = 0;
                    if (!int.TryParse(totalPooledBreakExtraTimeAttribute.InnerText, out TotalPooledBreakExtraTime))
                    {
                        m_logger.LogCriticalError("Could not verify pooled break temporary extend time for the sum:" + localData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 827);
                        throw new CCoreException(EErrorCodes.FailedCritically);
                    }

                    totalPooledBreakExtraTime += TotalPooledBreakExtraTime;
                }

                foreach (XmlNode node in nonUnscheduledBreaks)
                {
                    if (node.Attributes != null)
                    {
                        var totalPooledTimeAttribute = node.Attributes["TotalPooledTime"];
                        if (totalPooledTimeAttribute == null || String.IsNullOrEmpty(totalPooledTimeAttribute.InnerText))
                        {
                            m_logger.LogCriticalError("Could not verify pooled break temporary extend time:" + localData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 828);
                            throw new CCoreException(EErrorCodes.FailedCritically);
                        }

                        // The current TotalPooledTime is parsed only to check its format; the
                        // value is always overwritten below.
                        int totalPooledTime = 0;
                        if (!int.TryParse(totalPooledTimeAttribute.InnerText, out totalPooledTime))
                        {
                            m_logger.LogCriticalError("Could not verify pooled break temporary extend time for the sum:" + localData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 829);
                            throw new CCoreException(EErrorCodes.FailedCritically);
                        }

                        var originalPooledTimeAttribute = node.Attributes["TempExtendTime"];
                        if (originalPooledTimeAttribute == null || String.IsNullOrEmpty(originalPooledTimeAttribute.InnerText))
                        {
                            m_logger.LogCriticalError("Could not verify pooled break temporary extend time:" + localData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 830);
                            throw new CCoreException(EErrorCodes.FailedCritically);
                        }

                        int originalPooledTime = 0;
                        if (!int.TryParse(originalPooledTimeAttribute.InnerText, out originalPooledTime))
                        {
                            m_logger.LogCriticalError("Could not verify pooled break temporary extend time for the sum:" + localData.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 831);
                            throw new CCoreException(EErrorCodes.FailedCritically);
                        }

                        if (candidateBreakScheduledDuration == 0)
                        {
                            // The extra minutes are shared in proportion to each node's
                            // TempExtendTime and rounded up. Example: nodes with 10 and 30 and 8
                            // extra minutes become 10 + ceil(80/40) = 12 and 30 + ceil(240/40) =
                            // 36. With a sum of zero the original value is kept.
                            totalPooledTime = totalPooledBreakExtraTime == 0 ? originalPooledTime : (int)(originalPooledTime + Math.Ceiling((decimal)(examExtendedBy * originalPooledTime)
                            / totalPooledBreakExtraTime));
                        }
                        else
                        {
                            // In percentage mode each node grows by its own percentage, rounded
                            // up. Example: 40 at 25% gives 50.
                            var extraTime = Math.Ceiling((decimal)originalPooledTime * Convert.ToDecimal(examExtendedBy) / 100);
                            totalPooledTime = (int)(originalPooledTime + extraTime);

                        }
                        totalPooledTimeAttribute.InnerText = totalPooledTime.ToString();
                    }
                }
            }

            // The unscheduled break allowance changes only if that break type exists, is enabled
            // and is not unlimited.
            var candidateBreak = getBreakTypeModel(localData, ECandidateBreakType.UnscheduledBreak);

            if (candidateBreak == null) { return; }

            if (candidateBreak.IsUnlimitedBreaks == 1)
            {
                return;
            }

            // Adds expectedMinimumBreakDuration to the original per-section break count. Example:
            // 2 plus 1 gives 3.
            var maximumNumberOfBreaks = candidateBreak.OriginalMaximumNumberOfBreaksPerSection + expectedMinimumBreakDuration;

            updateBreakNode(localData, ECandidateBreakType.UnscheduledBreak, "//OriginalMaximumNumberOfBreaksPerSection", maximumNumberOfBreaks.ToString());
        }


        /// <summary>
        /// Returns null when no node of this break type exists or when BreakEnabled is any integer
        /// other than 1. A BreakEnabled text that is not an integer throws CCoreException. An
        /// enabled node is deserialized from its own outer XML.
        /// </summary>
        private CandidateBreak getBreakTypeModel(XmlDocument localData, ECandidateBreakType candidateBreakType)
        {
            var candidateBreakNode = getCandidateBreakXmlNode(localData, candidateBreakType);

            if (candidateBreakNode != null)
            {
                var candidateBreakEnabledNode = candidateBreakNode.SelectSingleNode(".//BreakEnabled");
                if (!int.TryParse(candidateBreakEnabledNode.InnerText, out int breakEnabled))
                {
                    m_logger.LogCriticalError("Missing break enabled node\n" + candidateBreakNode.OuterXml, "SecureClientCore.Prerequisites", "SecureClientCore", 832);
                    throw new CCoreException(EErrorCodes.FailedCritically);
                }


                if (breakEnabled == 1)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(CandidateBreak));
                    using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(candidateBreakNode.OuterXml)))
                    {
                        return (CandidateBreak)serializer.Deserialize(stream);
                    }
                }
                else
                {
                    return null;
                }
            }

            return null;
        }


        private void updateBreakNode(XmlDocument localData, ECandidateBreakType candidateBreakType, string nodePath, string value)
        {
            var candidateBreakNode = getCandidateBreakXmlNode(localData, candidateBreakType);

            if (candidateBreakNode != null)
            {
                // A path starting with "/" is made relative, so "//X" becomes ".//X". Otherwise
                // XPath would search the whole document and could change the first match under the
                // other break type's node.
                candidateBreakNode.SelectSingleNode(nodePath.StartsWith("/") ? "." + nodePath : nodePath).InnerText = value;
            }
        }

        private XmlNode getCandidateBreakXmlNode(XmlDocument localData, ECandidateBreakType candidateBreakType)
        {
            // Returns the first CandidateBreak whose BreakType attribute equals the enum's integer
            // value, or null if there is none.
            return localData.SelectSingleNode(string.Format("//CandidateBreak[@BreakType='{0}']", (int)candidateBreakType));
        }

        /// <summary>
        /// Cuts out the first start tag through the first end tag, strips the tags, decrypts the
        /// inner text and wraps it back in the tags. Both tags must be present, or a -1 index makes
        /// Substring throw.
        /// </summary>
        private XmlDocument getLocalDataNode(string originalXmlData)
        {
            XmlDocument breakXmlDoc = new XmlDocument();
            int nodeStartIndex = originalXmlData.IndexOf(m_LocalDataStartNode);
            int nodeEndIndex = originalXmlData.IndexOf(m_LocalDataEndNode);
            // The length simplifies to end − start + end-tag length. Example: start 100, end 400
            // and a 20-character end tag take 320 characters.
            string LocalDataEncrypted = originalXmlData.Substring(nodeStartIndex, originalXmlData.Length - nodeStartIndex - (originalXmlData.Length - nodeEndIndex) + m_LocalDataEndNode.Length);
            LocalDataEncrypted = LocalDataEncrypted.Replace(m_LocalDataStartNode, "");
            LocalDataEncrypted = LocalDataEncrypted.Replace(m_LocalDataEndNode, "");
            breakXmlDoc.LoadXml(
                m_LocalDataStartNode +
                m_encryptor.Decrypt(LocalDataEncrypted, m_encryptionPasswordForLocalData, false) +
                m_LocalDataEndNode
                );

            return breakXmlDoc;
        }

        #endregion
    }
}
