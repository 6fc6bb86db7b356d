/*
 * Loads the exam list XML from the local admin object and, for each Exam element, records the
 * candidate as resulted or written. Each element is handled in its own try block, so a malformed
 * entry is logged and the loop moves on to the next one. A failure to fetch or parse the whole
 * list is logged with a different error code, and then nothing is marked.
 */
using System;
using System.Xml;

namespace SecureClientCore.Local
{
    public class CandidateExamStateManagementController
    {
        private readonly CLocalAdmin _localAdmin;
        private readonly SecureClientCore.Utility.IHelperMethods _helperMethod;
        private readonly Data.DataBaseQueries _data = Data.DataBaseQueries.GetInstance();
        private readonly string EncryptionPasswordForLocalData = "ZALNOLIA#343@01Retrun";
        private readonly Surpass.Common.Encryption.FenreLia.Encryption _encryptor = new Surpass.Common.Encryption.FenreLia.Encryption();

        public CandidateExamStateManagementController()
        {
            _helperMethod = new SecureClientCore.Utility.CHelperMethods(new Surpass.Common.Windows.UnmanagedDlls.UnmanagedDllFactory());
            _localAdmin = new CLocalAdmin(new ExamMarkerController(), _helperMethod, _data);
        }

        public void IterateCandidatesStates()
        {
            try
            {
                string resultList = _localAdmin.GetExams();
                var xmlExams = new System.Xml.XmlDocument();
                // LoadXml throws on malformed text, which sends control to the outer catch.
                xmlExams.LoadXml(resultList);

                // The double slash matches Exam elements at any depth, not just under the root.
                XmlNodeList nodes = xmlExams.SelectNodes("//Exam");
                foreach (System.Xml.XmlElement element in nodes)
                {
                    try
                    {
                        // A missing child node makes SelectSingleNode return null, so reading
                        // InnerText throws and the inner catch logs and skips this element.
                        string nextExam = element.SelectSingleNode("CandidateId").InnerText;
                        int version = int.Parse(element.SelectSingleNode("NextExamId").InnerText);
                        // Result is parsed as an integer first: "0" gives false and WRITTEN, "1"
                        // or any other nonzero number gives RESULTED, and non-numeric text throws.
                        if ( Convert.ToBoolean(Convert.ToInt32(element.SelectSingleNode("Result").InnerText)) )
                        {
                            MarkExamState(nextExam, version, (int)CLocalAdmin.CandidateState.RESULTED); //Its a resulted exam any preference to written flag
                        }
                        else
                        {
                            MarkExamState(nextExam, version, (int)CLocalAdmin.CandidateState.WRITTEN); //Its an examination completed
                        }
                    }
                    catch (Exception ex) { Logging.Logger.GetInstance().LogException(ex, "CandidateExamStateManagementController", "IterateCandidatesStates", (int)Logging.ErrorLine.Error585); }
                }
            }
            catch (Exception ex)
            {
                Logging.Logger.GetInstance().LogException(ex, "CandidateExamStateManagementController", "IterateCandidatesStates", (int)Logging.ErrorLine.Error593);
            }
        }

        /// <summary>
        /// Both known states are passed straight to setExamState, and any other state value does
        /// nothing.
        /// </summary>
        private void MarkExamState(string nextExam, int version, int state)
        {
            if (state == (int)CLocalAdmin.CandidateState.RESULTED) //Its a final state just set it up
            {
                _localAdmin.setExamState(nextExam, state);
            }
            else if (state == (int)CLocalAdmin.CandidateState.WRITTEN) //only update it to written state
            {
                _localAdmin.setExamState(nextExam, state);
            }
        }
    }
}
