/*
 * Applies time extensions and timeout adjustments to an exam's locally stored, encrypted structure
 * XML. ProcessExamTimingData is the entry point. It loads the decrypted structure through IData
 * and takes the new extension total from EXAMRESULT/BREAKRESULT in the results data. On a timeout
 * result it rewrites the remaining time, exam end time, encrypted local data, section schedules
 * and break allowances, then saves the structure. Any rise in extension minutes is then added to
 * the section durations, and the structure is re-encrypted and written back under IData's
 * StructureLock. The cached extension time, the last extension value and the last keycode are
 * instance state shared across calls.
 */
using SecureClient.Common;
using SecureClientCore.Data;
using SecureClientCore.Model;
using Surpass.Common.Encryption.FenreLia;
using Surpass.Common.Utility.Xml.XmlSeralisation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace SecureClientCore.TimeExtension
{
    /// <summary>
    /// Holds per-exam state between calls, so one instance should serve one exam at a time;
    /// ProcessExamTimingData clears the cached extension when the keycode changes.
    /// </summary>
    public class CTimeExtension : ITimeExtension
    {
        /// <summary>
        /// Source and sink of the structure XML and the stored extension minutes for each keycode.
        /// </summary>
        private readonly IData m_data;
        /// <summary>
        /// Used with m_encryptionPasswordForLocalData both to encrypt the whole structure before
        /// saving and to decrypt and re-encrypt the embedded LocalData block.
        /// </summary>
        private readonly Encryption m_encryptor;
        private readonly ILogger m_logger;
        private readonly string m_encryptionPasswordForLocalData;
        /// <summary>
        /// Cached stored extension minutes for m_keycode; null means not loaded yet.
        /// </summary>
        private int? m_extensionTime;
        /// <summary>
        /// Literal tags that DeserialiseClientAssessment searches for in the raw structure string,
        /// so they must match the serialised element text exactly.
        /// </summary>
        private readonly string m_LocalDataStartNode = "<LocalData>";
        private readonly string m_LocalDataEndNode = "</LocalData>";
        /// <summary>
        /// Last extension total read from results data. It is kept across calls, so a call that
        /// does not read results data reuses the previous value.
        /// </summary>
        private double m_newExtensionTime;
        /// <summary>
        /// Keycode of the exam the cached m_extensionTime belongs to.
        /// </summary>
        private string m_keycode;
        /// <summary>
        /// Lazily loads the stored extension minutes for the current keycode. A cached 0 is treated
        /// like null and reloaded on every access, so an exam with no extension queries IData each
        /// time.
        /// </summary>
        private int ExtensionTime
        {
            get
            {
                if (m_extensionTime == null || m_extensionTime == 0)
                {
                    m_extensionTime = m_data.GetExamExtensionTime(m_keycode);
                }
                return m_extensionTime.Value;
            }
        }

        /// <summary>
        /// Only stores the dependencies; no work or validation happens until a method is called.
        /// </summary>
        public CTimeExtension(IData data, Encryption encryption, string encryptionPasswordForLocalData, ILogger logger)
        {
            m_data = data;
            m_encryptor = encryption;
            m_encryptionPasswordForLocalData = encryptionPasswordForLocalData;
            m_logger = logger;
        }

        /// <summary>
        /// Returns false only when no structure is stored for the keycode; otherwise returns true,
        /// whether or not anything was changed.
        /// </summary>
        public bool ProcessExamTimingData(string keycode, XmlDocument resultsData, bool extendTimeOnDownloadExam = false)
        {
            // Changing exams must drop the cached extension so ExtensionTime reloads it for the
            // new keycode.
            if (m_keycode != keycode)
            {
                m_extensionTime = null;
            }
            m_keycode = keycode;

            var assessmentXml = m_data.GetDecryptedStructureXml(keycode);
            // When extending on download or when no results data is given, the value from the
            // previous call is kept. It is read before the empty-structure check, so that value is
            // updated even when the method then returns false.
            m_newExtensionTime = (extendTimeOnDownloadExam || resultsData == null) ? m_newExtensionTime : GetNewExtensionTime(resultsData);

            if (string.IsNullOrEmpty(assessmentXml))
            {
                return false;
            }

            var timingChanged = false;
            // The timeout adjustment saves a rewritten structure, so the structure is read again
            // afterwards. Without the reread, the extension update below would start from the old
            // XML and overwrite those changes.
            if (!extendTimeOnDownloadExam && resultsData != null)
            {
                timingChanged = AdjustRemainingSectionDurationIfRemainingTimeHasChanged(keycode, resultsData, assessmentXml);
                assessmentXml = m_data.GetDecryptedStructureXml(keycode);
            }

            // After a timeout rewrite the full extension total is added, because the section
            // schedules were rebuilt. Otherwise only the increase over the stored total is added.
            // Example: stored 10, new 15 gives 5 added to the structure and 15 recorded. A new
            // value equal to or below the stored one changes nothing.
            if (m_newExtensionTime > 0 && timingChanged)
            {
                UpdateStructureWithNewExtensionTime(keycode, m_newExtensionTime, m_newExtensionTime, assessmentXml);
            }
            else if (m_newExtensionTime > 0 && m_newExtensionTime > ExtensionTime)
            {
                var timeDifference = m_newExtensionTime - ExtensionTime;
                UpdateStructureWithNewExtensionTime(keycode, m_newExtensionTime, timeDifference, assessmentXml);
            }

            return true;
        }

        /// <summary>
        /// Returns 0 when the BREAKRESULT node is missing or empty. double.TryParse also leaves
        /// result at 0 on unparsable text, so bad input means no extension rather than an error.
        /// </summary>
        public double GetNewExtensionTime(XmlNode resultData)
        {
            double result = 0;
            var node = resultData.SelectSingleNode("EXAMRESULT/BREAKRESULT");

            if (node != null && !string.IsNullOrEmpty(node.InnerText))
            {
                double.TryParse(node.InnerText, out result);
                return result;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Adds the extension to the VALUE child of the first SECTION element. Both a missing
        /// SECTION and a missing VALUE are logged and raised as GeneralXmlError.
        /// </summary>
        public void SetScheduledDuration(double newTimeExtension, XDocument structureXmlDocument)
        {
            var duration = structureXmlDocument.Descendants("SECTION").FirstOrDefault();
            if (duration == null)
            {
                m_logger.LogCriticalError($"Error trying to update duration  when the structure does not contain the DURMIN element. StructureXMl: {structureXmlDocument}",
                    "CTimeExtension.SetScheduledDuration", "TimeExtension", (int)EErrorCodes.ErrorParsingStructureXml);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            var durationValue = duration.Element("VALUE");
            if (durationValue == null)
            {
                m_logger.LogCriticalError($"Error trying to update duration  when the structure does not contain the DURMIN element. StructureXMl: {structureXmlDocument}",
                    "CTimeExtension.SetScheduledDuration", "TimeExtension", (int)EErrorCodes.ErrorParsingStructureXml);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }
            // The stored value must parse as an integer; otherwise int.Parse throws
            // FormatException.
            var originalDuration = int.Parse(durationValue.Value);
            // The sum is a double written with the current culture's formatting. Example: 60 plus
            // 2.5 is stored as "62.5" in a culture using a dot.
            durationValue.Value = $"{originalDuration + newTimeExtension}";
        }
        /// <summary>
        /// timeExtensionInExamResult is the total recorded against the keycode;
        /// timeDifferenceToAddToStructure is the amount added to the durations.
        /// ProcessExamTimingData passes the same value for both after a timeout rewrite.
        /// </summary>
        private void UpdateStructureWithNewExtensionTime(string keycode, double timeExtensionInExamResult, double timeDifferenceToAddToStructure, string structureXml)
        {
            // The first SECTION must exist and carry an ID attribute, or the call is logged and
            // fails with GeneralXmlError before anything is changed or saved.
            var structureXmlDocument = XDocument.Parse(structureXml);
            var sectionDefinitionNode = structureXmlDocument.Descendants("SECTION").FirstOrDefault();
            if (sectionDefinitionNode == null)
            {
                m_logger.LogCriticalError($"Error executing UpdateStructureWithNewExtensionTime. StructureXml: {structureXmlDocument}",
                    "CTimeExtension.UpdateStructureWithNewExtensionTime", "TimeExtension", (int)EErrorCodes.ErrorParsingStructureXml);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            if (sectionDefinitionNode.Attribute("ID") == null)
            {
                m_logger.LogCriticalError($"Error executing UpdateStructureWithNewExtensionTime - the section has no ID. StructureXml: {structureXmlDocument}",
                    "CTimeExtension.UpdateStructureWithNewExtensionTime", "TimeExtension", (int)EErrorCodes.ErrorParsingStructureXml);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            SetScheduledDuration(timeDifferenceToAddToStructure, structureXmlDocument);

            // Only the per-section duration mode spreads the extra time over the remaining
            // sections. In other modes only the first section's VALUE grows. GetDurationMode
            // throws if SCORMPARAM is absent.
            if (GetDurationMode(structureXmlDocument) ==  DurationMode.ScheduledDurationMinutesPerSection)
            {
                var assessmentElement = structureXmlDocument.Descendants("ASSESSMENTSCORM").FirstOrDefault();

                // The ASSESSMENTSCORM element is deserialised into CAssessment so that its
                // remaining-section list and counts can drive the XML edits made on the same
                // element.
                var assessment = XmlSerialisation.Deserialize<CAssessment>(assessmentElement.ToString());
                UpdateRemainingSectionDuration(timeDifferenceToAddToStructure, assessmentElement, assessment);
            }

            // The write is serialised with other structure writers through the shared lock. The
            // whole document is encrypted before storage.
            lock (m_data.StructureLock)
            {
                m_data.UpdateStructureXml(
                    keycode,
                    m_encryptor.Encrypt(structureXmlDocument.ToString(), m_encryptionPasswordForLocalData, true));
            }

            // Recorded after the structure is saved and cast to int, so a fractional total such as
            // 12.7 is stored as 12. This is the value ExtensionTime compares against on the next
            // call.
            m_data.SetExamExtensionTimeMin(keycode, (int)timeExtensionInExamResult);
        }

        /// <summary>
        /// With no remaining sections it returns early, which also avoids dividing by zero below.
        /// </summary>
        private void UpdateRemainingSectionDuration(double timeDifferenceToAddToStructure, XElement assementDetails, CAssessment assessment)
        {
            List<CSection> remainingSections;
            switch (assessment.NumberOfRemainingSections)
            {
                case 0:
                    return;
                default:
                    remainingSections = assessment.GetRemainingSections();
                    break;
            }

            // The extra time is split evenly. Example: 10 minutes over 3 remaining sections gives
            // about 3.33 each.
            var timeToAddToEachSection = timeDifferenceToAddToStructure / assessment.NumberOfRemainingSections;

            remainingSections.ForEach(section =>
            {
                // Matches the XML SECTION by its ID attribute against the deserialised section's
                // Id. Every SECTION under the element must have an ID, or reading .Value throws.
                var sectionValue = assementDetails.Descendants("SECTION").FirstOrDefault(s => s.Attribute("ID").Value == section.Id.ToString());
                // Rounded up to whole minutes. Example: duration 20 plus 3.33 gives ceil(23.33) =
                // 24.
                var originalDurationRoundedUp = (int)Math.Ceiling(section.Duration + timeToAddToEachSection);

                var originalDurationAttribute = sectionValue.Attribute("DURATION");
                // The attribute is parsed with the invariant culture, so it must use a dot as the
                // decimal separator.
                var extendedDurationRoundedUp = (int)Math.Ceiling(Double.Parse(originalDurationAttribute.Value, System.Globalization.CultureInfo.InvariantCulture) + timeToAddToEachSection);

                sectionValue.Attribute("DURATION").Value = originalDurationRoundedUp.ToString();
                originalDurationAttribute.Value = extendedDurationRoundedUp.ToString();
            });
        }

        /// <summary>
        /// Uses the combined text of the first SCORMPARAM element as an enum member name.
        /// Enum.Parse is case-sensitive and throws ArgumentException if the text does not match a
        /// DurationMode name.
        /// </summary>
        public DurationMode GetDurationMode(XDocument structureXmlDocument)
        {
            var durationModeNode = structureXmlDocument.Descendants("SCORMPARAM").FirstOrDefault();
            if (durationModeNode == null)
            {
                m_logger.LogCriticalError($"Error getting Duration Mode as the SCORMPARAM DURATION_MODE can not be found in the structure. StructureXmlDocument: {structureXmlDocument}", 
                    "CTimeExtension.GetDurationMode", "TimeExtension", (int)EErrorCodes.AssessmentStructureParsingError);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            return (DurationMode)Enum.Parse(typeof(DurationMode), durationModeNode.Value);
        }

        /// <summary>
        /// serverResponse is the decrypted structure string. It is loaded into modifiedAssesment,
        /// changed in memory, and saved only at the end, so any exception before the save leaves
        /// the stored structure unchanged. Returns true only when the new remaining time exceeds
        /// the total duration.
        /// </summary>
        private bool AdjustRemainingSectionDurationIfRemainingTimeHasChanged(string keycode, XmlDocument resultData, string serverResponse)
        {
            var timingChanged = false;
            var modifiedAssesment = new XmlDocument();
            modifiedAssesment.LoadXml(serverResponse);

            var examResult = modifiedAssesment.SelectSingleNode("EXAMRESULT");
            // Any result other than the exact text "Timeout" leaves the structure alone and
            // reports no timing change.
            if (examResult == null || examResult.InnerText != "Timeout")
            {
                return timingChanged;
            }

            // Every value read from resultData below is required. A missing, empty or unparsable
            // value is logged with the full result XML and raised as GeneralXmlError.
            var newRemainingTimeInMinutes = resultData.SelectSingleNode("RemainingTimeInMinutes");
            if (newRemainingTimeInMinutes == null || string.IsNullOrEmpty(newRemainingTimeInMinutes.InnerText))
            {
                m_logger.LogCriticalError($"Can not handle timeout result returned from server is empty. Result Data: {resultData.OuterXml}", "CTimeExtension.AdjustRemainingSectionDurationIfRemainingTimeHasChanged", 
                    "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            if (!int.TryParse(newRemainingTimeInMinutes.InnerText, out var newRemainingTime))
            {
                m_logger.LogCriticalError($"Can not handle timeout result returned from server - New Remaining time in minutes can not be converted to integer. Result Data: {resultData.OuterXml}",
                    "CTimeExtension.AdjustRemainingSectionDurationIfRemainingTimeHasChanged", "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            var examEndTimeNode = resultData.SelectSingleNode("ExamEndTime");
            if (examEndTimeNode == null || string.IsNullOrEmpty(examEndTimeNode.InnerText))
            {
                m_logger.LogCriticalError($"Can not save exam end time to structure XML. Result Data: {resultData.OuterXml}", "CTimeExtension.AdjustRemainingSectionDurationIfRemainingTimeHasChanged",
                    "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            if (!DateTime.TryParse(examEndTimeNode.InnerText, out var examEndTime))
            {
                m_logger.LogCriticalError($"Can not save exam end time to structure XML - exam end time can not be converted to a date. Result Data: {resultData.OuterXml}",
                    "CTimeExtension.AdjustRemainingSectionDurationIfRemainingTimeHasChanged", "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            // The result of TryParse is not checked, so unparsable duration text gives a total of
            // 0. The Duration node must exist, or InnerText throws.
            int.TryParse(modifiedAssesment.SelectSingleNode("AssessmentResult/Duration").InnerText, out var totalDuration);
            modifiedAssesment.SelectSingleNode("AssessmentResult/RemainingTime").InnerText = newRemainingTime.ToString();
            // Existing sections are rescaled only when the time grows beyond the scheduled total,
            // and only that case reports a timing change.
            if (newRemainingTime > totalDuration)
            {
                AdjustDurationInExistingSections(modifiedAssesment, totalDuration, newRemainingTime);

                timingChanged = true;
            }
            // The end time is written with a fixed, culture-independent pattern, both here and in
            // the decrypted local data below.
            modifiedAssesment.SelectSingleNode("AssessmentResult/ExamEndTime").InnerText = examEndTime.ToString("yyyy-MM-dd HH:mm:ss");

            // LocalData inside the structure is stored encrypted. It is decrypted into its own
            // document, updated, and its inner XML re-encrypted back into the LocalData node of
            // modifiedAssesment.
            var localData = DeserialiseClientAssessment(serverResponse);
            localData.SelectSingleNode("AssessmentResult/ExamEndTime").InnerText = examEndTime.ToString("yyyy-MM-dd HH:mm:ss");
            XmlNode examEndTimeInSeconds = localData.SelectSingleNode("AssessmentResult/ExamEndTimeSeconds");
            // Only the time of day is kept as seconds since midnight. Example: an end time of
            // 14:30:00 gives 52200; the date part is dropped.
            var timeOfDay = examEndTime.TimeOfDay;
            examEndTimeInSeconds.InnerText = timeOfDay.TotalSeconds.ToString();
            modifiedAssesment.SelectSingleNode("//LocalData").InnerText =
                m_encryptor.Encrypt(localData.SelectSingleNode("//LocalData").InnerXml, m_encryptionPasswordForLocalData, true);

            var previousRemainingTimeNode = resultData.SelectSingleNode("PreviousRemainingTimeInMinutes");
            if (previousRemainingTimeNode == null || string.IsNullOrEmpty(previousRemainingTimeNode.InnerText))
            {
                m_logger.LogCriticalError($"Can not get previous remaining time from result returned from server. Result Data: {resultData.OuterXml}", "CTimeExtension.AdjustRemainingSectionDurationIfRemainingTimeHasChanged",
                    "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            if (!int.TryParse(previousRemainingTimeNode.InnerText, out var previousRemainingTimeMinutes))
            {
                m_logger.LogCriticalError($"Can not get previous remaining time from result returned from server - it can not be converted to integer. Result Data: {resultData.OuterXml}",
                    "CTimeExtension.AdjustRemainingSectionDurationIfRemainingTimeHasChanged", "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            var originalRemainingTimeNode = resultData.SelectSingleNode("OriginalRemainingTimeInMinutes");
            if (originalRemainingTimeNode == null || string.IsNullOrEmpty(originalRemainingTimeNode.InnerText))
            {
                m_logger.LogCriticalError($"Can not get original remaining time from result returned from server. Result Data: {resultData.OuterXml}", "CTimeExtension.AdjustRemainingSectionDurationIfRemainingTimeHasChanged",
                    "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            if (!int.TryParse(originalRemainingTimeNode.InnerText, out var originalRemainingTimeInMinutes))
            {
                m_logger.LogCriticalError($"Can not get original remaining time from result returned from server. Result Data: {resultData.OuterXml}",
                    "CTimeExtension.AdjustRemainingSectionDurationIfRemainingTimeHasChanged", "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            var additionalBreaksNode = resultData.SelectSingleNode("AdditionalBreaks");
            if (additionalBreaksNode == null || string.IsNullOrEmpty(additionalBreaksNode.InnerText))
            {
                m_logger.LogCriticalError($"Can not get additional breaks from result returned from server. Result Data: {resultData.OuterXml}", "CTimeExtension.AdjustRemainingSectionDurationIfRemainingTimeHasChanged",
                    "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            if (!int.TryParse(additionalBreaksNode.InnerText, out var additionalBreaks))
            {
                m_logger.LogCriticalError($"Can not get additional breaks from result returned from server - it can not be converted to integer. Result Data: {resultData.OuterXml}",
                    "CTimeExtension.AdjustRemainingSectionDurationIfRemainingTimeHasChanged", "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            // Break allowances and schedules are rebuilt after the end time and local data are
            // set, and before the single save below.
            AdjustDurationInRemainingSections(modifiedAssesment, previousRemainingTimeMinutes, originalRemainingTimeInMinutes, additionalBreaks);

            lock (m_data.StructureLock)
            {
                m_data.UpdateStructureXml(
                    keycode,
                    m_encryptor.Encrypt(modifiedAssesment.OuterXml, m_encryptionPasswordForLocalData, true));
            }
            return timingChanged;
        }

        /// <summary>
        /// Scales the ScheduledDuration of each SummaryFeedback child by newRemaining / total.
        /// Example: total 60 and new 90 give a ratio of 1.5, so Duration 20 becomes
        /// ScheduledDuration 30. Results are rounded half away from zero, so 12.5 becomes 13.
        /// </summary>
        private void AdjustDurationInExistingSections(XmlDocument examXmlDocument, int totalDuration, int newRemainingTimeInMinutes)
        {
            var durationRatio = (Convert.ToSingle(newRemainingTimeInMinutes) / Convert.ToSingle(totalDuration));

            var completedSections = examXmlDocument.SelectNodes("AssessmentResult/SummaryFeedback/*");
            foreach (XmlNode section in completedSections)
            {
                var durationAttribute = section.Attributes["Duration"];
                // Children without a Duration are skipped. A Duration that is not an integer
                // aborts the whole operation.
                if (durationAttribute != null && !string.IsNullOrEmpty(durationAttribute.InnerText))
                {
                    var sectionDurationInt = 0;
                    if (int.TryParse(durationAttribute.InnerText, out sectionDurationInt))
                    {
                        var adjustedDuration = Convert.ToInt32(Math.Round((sectionDurationInt * durationRatio), MidpointRounding.AwayFromZero));

                        var scheduledDurationAttribute = section.Attributes["ScheduledDuration"];
                        // Only an existing, non-empty ScheduledDuration is overwritten; nothing
                        // new is created.
                        if (scheduledDurationAttribute != null && !string.IsNullOrEmpty(scheduledDurationAttribute.InnerText))
                        {
                            scheduledDurationAttribute.InnerText = adjustedDuration.ToString();
                        }
                    }
                    else
                    {
                        m_logger.LogCriticalError($"Can not adjust duration of existing sections - Section duration could not be parsed. Exam Document: {examXmlDocument.OuterXml}",
                        "CTimeExtension.AdjustDurationInExistingSections", "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                        throw new CCoreException(EErrorCodes.GeneralXmlError);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the scheduled-break and unscheduled-break allowances from their original
        /// values. Because each result starts from the original rather than the current value,
        /// repeating the call does not compound.
        /// </summary>
        private void AdjustDurationInRemainingSections(XmlDocument modifiedAssesment, int extraDurationType, int extraDuration, int additionalBreaks)
        {
            var candidateBreak = GetCandidateBreak(modifiedAssesment, ECandidateBreakType.ScheduledBreak);
            // A null break means the node is missing or its BreakTime is not 1, and the scheduled
            // part is skipped.
            if (candidateBreak != null)
            {
                if (candidateBreak.ScheduledBreakType == (int)EScheduledBreakType.Pooled)
                {
                    int breakDuration;
                    // In minutes mode the extra amount is added to the original pooled time.
                    // Otherwise it is a percentage rounded up. Example: 30 pooled minutes at 15
                    // gives ceil(4.5) = 5, so 35.
                    if (extraDurationType == (int)ECandidateBreakExtraDurationType.Minutes)
                    {
                        breakDuration = candidateBreak.OriginalBreakPooledTime + extraDuration;
                    }
                    else
                    {
                        var decimalValue = Math.Ceiling(((decimal)candidateBreak.OriginalBreakPooledTime * Convert.ToDecimal(extraDuration)) / Convert.ToDecimal(100));
                        breakDuration = candidateBreak.OriginalBreakPooledTime + (int)decimalValue;
                    }

                    AddCandidateBreak(modifiedAssesment, ECandidateBreakType.ScheduledBreak, "CurrentBreakPooledAvailable", breakDuration.ToString());
                }
                else
                {
                    // Non-pooled breaks: the extra time goes into each section's
                    // ScheduledDuration. The first pass sums all Duration values, and every child
                    // must have an integer Duration.
                    var sumOfDurations = 0;
                    var schedulableSectionDurationList = modifiedAssesment.SelectNodes("AssessmentResult/SummaryFeedback/*");
                    foreach (XmlNode child in schedulableSectionDurationList)
                    {
                        var durationAttribute = child.Attributes["Duration"];
                        if (durationAttribute == null || string.IsNullOrEmpty(durationAttribute.InnerText))
                        {
                            m_logger.LogCriticalError($"Can not adjust duration of remaining sections - duration of section is missing - Document XML: {modifiedAssesment.OuterXml}",
                            "CTimeExtension.AdjustDurationInRemainingSections", "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                            throw new CCoreException(EErrorCodes.GeneralXmlError);
                        }

                        var childDuration = 0;
                        if (!int.TryParse(durationAttribute.InnerText, out childDuration))
                        {
                            m_logger.LogCriticalError($"Can not adjust duration of remaining sections - duration of section can not be converted to integer - Document XML: {modifiedAssesment.OuterXml}",
                            "CTimeExtension.AdjustDurationInRemainingSections", "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                            throw new CCoreException(EErrorCodes.GeneralXmlError);
                        }
                        sumOfDurations += childDuration;
                    }

                    // The second pass rebuilds each ScheduledDuration from Duration, not from its
                    // old value. Both attributes must be present integers.
                    foreach (XmlNode child in schedulableSectionDurationList)
                    {
                        if (child.Attributes != null)
                        {
                            var scheduledDurationAttribute = child.Attributes["ScheduledDuration"];
                            if (scheduledDurationAttribute == null || string.IsNullOrEmpty(scheduledDurationAttribute.InnerText))
                            {
                                m_logger.LogCriticalError($"Can not adjust duration of remaining sections - duration of section is missing - Document XML: {modifiedAssesment.OuterXml}",
                                "CTimeExtension.AdjustDurationInRemainingSections", "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                                throw new CCoreException(EErrorCodes.GeneralXmlError);
                            }

                            int scheduledDurationValue;
                            if (!int.TryParse(scheduledDurationAttribute.InnerText, out scheduledDurationValue))
                            {
                                m_logger.LogCriticalError($"Can not adjust duration of remaining sections - duration of section can not be converted to integer - Document XML: {modifiedAssesment.OuterXml}",
                                "CTimeExtension.AdjustDurationInRemainingSections", "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                                throw new CCoreException(EErrorCodes.GeneralXmlError);
                            }

                            var durationAttribute = child.Attributes["Duration"];
                            if (durationAttribute == null || string.IsNullOrEmpty(durationAttribute.InnerText))
                            {
                                m_logger.LogCriticalError($"Can not adjust duration of remaining sections - duration of section is missing - Document XML: {modifiedAssesment.OuterXml}",
                                "CTimeExtension.AdjustDurationInRemainingSections", "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                                throw new CCoreException(EErrorCodes.GeneralXmlError);
                            }

                            int durationValue;
                            if (!int.TryParse(durationAttribute.InnerText, out durationValue))
                            {
                                m_logger.LogCriticalError($"Can not adjust duration of remaining sections - duration of section can not be converted to integer - Document XML: {modifiedAssesment.OuterXml}",
                                "CTimeExtension.AdjustDurationInRemainingSections", "TimeExtension", (int)EErrorCodes.GeneralXmlError);
                                throw new CCoreException(EErrorCodes.GeneralXmlError);
                            }

                            if (extraDurationType == (int)ECandidateBreakExtraDurationType.Minutes)
                            {
                                // Minutes mode shares the extra time in proportion to each
                                // section's duration, rounded up. Example: extra 10 with durations
                                // 20 and 40 (sum 60) gives 20 + ceil(3.33) = 24 and 40 +
                                // ceil(6.67) = 47. A sum of 0 leaves each duration unchanged.
                                scheduledDurationValue = sumOfDurations == 0 ? durationValue : (int)((decimal)durationValue + Math.Ceiling((decimal)(extraDuration * durationValue) / sumOfDurations));
                            }
                            else
                            {
                                // Percentage mode rounds up per section. Example: duration 40 at
                                // 25 gives 50.
                                var decimalValue = Math.Ceiling((decimal)durationValue * Convert.ToDecimal(extraDuration) / Convert.ToDecimal(100));
                                scheduledDurationValue = durationValue + (int)decimalValue;
                            }

                            scheduledDurationAttribute.InnerText = scheduledDurationValue.ToString();
                        }
                    }
                }
            }

            // The unscheduled break is handled whether or not a scheduled break exists. The method
            // stops here if the break is absent or not enabled.
            var candidateFlowBreak = GetCandidateBreak(modifiedAssesment, ECandidateBreakType.UnscheduledBreak);
            if (candidateFlowBreak == null)
            {
                return;
            }

            int unscheduledAvailable;
            // When breaks are unlimited the current allowance is left as it is. Otherwise the
            // allowance is the original per-section maximum plus the server's additional breaks.
            if (candidateFlowBreak.IsUnlimitedBreaks != 1)
            {
                unscheduledAvailable = candidateFlowBreak.OriginalMaximumNumberOfBreaksPerSection + additionalBreaks;
                AddCandidateBreak(modifiedAssesment, ECandidateBreakType.UnscheduledBreak, "CurrentUnscheduledAvailable", unscheduledAvailable.ToString());
            }
        }

        /// <summary>
        /// Returns the deserialised break only when its BreakTime is exactly 1. Any other integer
        /// means not active and gives null; non-integer text is logged and raised as
        /// GeneralXmlError.
        /// </summary>
        private CandidateBreak GetCandidateBreak(XmlDocument doc, ECandidateBreakType type)
        {
            var node = GetCandidateBreakNode(doc, type);
            if (node == null)
            {
                return null;
            }

            var breakTimeNode = node.SelectSingleNode("BreakTime");
            var result = 0;
            if (!int.TryParse(breakTimeNode.InnerText, out result))
            {
                m_logger.LogCriticalError($"Error parsing candidate break - cant convert break time to integer - Candiadte Break: {node.OuterXml}",
                    "CTimeExtension.GetCandidateBreak", "TimeExtension", (int)EErrorCodes.AssessmentStructureParsingError);
                throw new CCoreException(EErrorCodes.GeneralXmlError);
            }

            if (result != 1)
            {
                return null;
            }

            // The whole break node's outer XML is fed through XmlSerializer as UTF-8 bytes, so the
            // node must match the CandidateBreak serialisation layout.
            var xmlSerializer = new XmlSerializer(typeof(CandidateBreak));
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(node.OuterXml)))
            {
                return (CandidateBreak)xmlSerializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Sets the named child of the break node to value. It does nothing if the break node is
        /// absent, but the named child must exist or InnerText throws.
        /// </summary>
        private void AddCandidateBreak(XmlDocument doc, ECandidateBreakType type, string valueToAdd, string value)
        {
            var node = GetCandidateBreakNode(doc, type);
            if (node == null)
            {
                return;
            }

            var candidateNode = node.SelectSingleNode(valueToAdd);
            candidateNode.InnerText = value;
        }

        /// <summary>
        /// The element name ends in the enum's integer value, so ScheduledBreak maps to
        /// CandidateBreak_0 and UnscheduledBreak to CandidateBreak_1. Reordering
        /// ECandidateBreakType would change which node is found.
        /// </summary>
        private XmlNode GetCandidateBreakNode(XmlDocument doc, ECandidateBreakType type)
        {
            return doc.SelectSingleNode($"AssessmentResult/CandidateBreakCounter/CandidateBreak_{(int)type}");
        }

        /// <summary>
        /// Extracts the encrypted text between the first LocalData start tag and the first end tag,
        /// decrypts it and rewraps it in the tags so it loads as an XML document. If either tag is
        /// missing, IndexOf returns -1 and Substring throws.
        /// </summary>
        private XmlDocument DeserialiseClientAssessment(string serverResponse)
        {
            var xmlResult = new XmlDocument();
            var localDataStart = serverResponse.IndexOf(m_LocalDataStartNode);
            var localDataEnd = serverResponse.IndexOf(m_LocalDataEndNode);

            // The length reduces to end - start + end tag length, so the slice runs from the start
            // tag through the end tag. Example: in "ab<LocalData>XYZ</LocalData>" start is 2, end
            // is 16 and the length is 26; removing both tags leaves "XYZ".
            var encryptedString = serverResponse
                .Substring(localDataStart, serverResponse.Length - localDataStart - (serverResponse.Length - localDataEnd) + m_LocalDataEndNode.Length)
                .Replace(m_LocalDataStartNode, "");
            encryptedString = encryptedString.Replace(m_LocalDataEndNode, "");

            xmlResult.LoadXml(m_LocalDataStartNode + m_encryptor.Decrypt(encryptedString, m_encryptionPasswordForLocalData, false) + m_LocalDataEndNode);
            return xmlResult;
        }

        /// <summary>
        /// Compared by integer value with CandidateBreak.ScheduledBreakType, so Pooled must stay 1.
        /// </summary>
        private enum EScheduledBreakType
        {
            Fixed,
            Pooled,
        }

        /// <summary>
        /// Compared by integer value with the incoming extraDurationType; Minutes is 0, and any
        /// other value takes the percentage branches.
        /// </summary>
        private enum ECandidateBreakExtraDurationType
        {
            Minutes,
            Percentage,
        }
        private enum ECandidateBreakType
        {
            ScheduledBreak,
            UnscheduledBreak
        }
    }
}
