/*
 * Marks local exams as deletable once the assessment service confirms it. The constructor keeps a
 * database suffix and a cleaned list of key codes; Run points data access at that suffix, sends
 * every key code, each paired with a salted hash, to the service chosen by the first key code, and
 * flags each key code the service returns through SetCanBeDeleted. Failures are logged and added
 * to m_errors rather than thrown.
 */
using SecureClientCore.AssessmentService;
using SecureClientCore.Logging;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Web;
using SecureClientCore.Data;
using SecureClientCore.Utility;
using Surpass.Common.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Surpass.Common.Windows.UnmanagedDlls;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    /// <summary>
    /// A job class for validating exam deletion 
    /// </summary>
    public class CValidateExamDeletionJob : CJob
    {
        private IData m_dataAccess;
        private readonly IAssessmentService m_assessmentService;
        private readonly IHelperMethods m_helperMethods;
        private readonly string _suffix;
        private readonly List<string> _examsToCheck;
        public CValidateExamDeletionJob(string suffix, List<string> examsToCheck) : base()
        {
            m_priority = EJobPriorities.LowestPriority;

            IUnmanagedDllFactory unmanagedDllFactory = new UnmanagedDllFactory();

            m_helperMethods = new CHelperMethods(unmanagedDllFactory);
            _suffix = suffix;

            // A null list becomes empty, and blank entries are dropped, so {"A", " ", null}
            // becomes {"A"}.
            _examsToCheck = examsToCheck == null ? new List<string>() : examsToCheck.Where(item => !string.IsNullOrWhiteSpace(item)).ToList();

        }

        public override void Run(IData dataRef, IServiceFactory serviceFactoryRef)
        {
            try
            {
                ValidateExamDeletion(dataRef, serviceFactoryRef);
            }
            catch (Exception e) 
            {
                Logger.GetInstance().LogException(e, SOURCE, FUNCTION, LOG_LEVEL);
                // No single key code is given, because the job covers a whole batch of exams.
                CSyncError csSyncError = new CSyncError(-1, e.Message, string.Empty, e);
                m_errors.Add(csSyncError);
            }
        }

        private void ValidateExamDeletion(IData dataRef , IServiceFactory serviceFactoryRef) {
            m_dataAccess = dataRef;
            m_dataAccess.ChangeToPointAtSuffix(_suffix);
            List<string> states = new List<string>();

            // Only the key codes the service returns are flagged; the rest keep their current
            // state.
            states.AddRange(GetExamsInLocalDbNotInServer(_examsToCheck, serviceFactoryRef));
            using (List<string>.Enumerator enumerator = states.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string current = enumerator.Current;
                    // Values are taken as they appear in the service response, not matched against
                    // the local list.
                    m_dataAccess.SetCanBeDeleted(current, true);
                }
            }
            
        }

        /// <summary>
        /// Asks the assessment service which of the given exams can be deleted
        /// </summary>
        List<string> GetExamsInLocalDbNotInServer(List<string> examKeycodesInLocalDB, IServiceFactory serviceFactoryRef)
        {
            
            List<string> keycodesToDelete = new List<string>();

            string firstValue = examKeycodesInLocalDB.FirstOrDefault();
            // Blanks were removed in the constructor, so this fails only for an empty list, and
            // then the service is never called.
            if (!string.IsNullOrWhiteSpace(firstValue))
            {
                //with the first exam keycode in the database, get the service factory, then call the check status of exams
                IAssessmentService as1 = serviceFactoryRef.GetAssessmentService(firstValue);
                // When no service is found, the result is an empty list and no error is recorded.
                if (as1 != null)
                {
                    CResult result = new CResult(as1.CheckExamsState(examKeycodesInLocalDB.Select(GetHash).ToArray()));
                    if (result.ErrorCode != 0)
                    {
                        // On a non-zero error code the list stays empty, so this run marks no
                        // exams.
                        CSyncError csSyncError = new CSyncError(945, "Unknown Error Occurred. Please Retry The Job");
                        m_errors.Add(csSyncError);
                    }
                    else
                    {
                        //extract all exams gotten from the server, we will convert them into a list of strings
                        keycodesToDelete = XElement.Parse(result.Result.OuterXml).Descendants("string").Select(item => item.Value).ToList();
                        
                    }
                }
            }

            return keycodesToDelete;
        }

        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        /// <summary>
        /// A salt key to be used in hashing the exam keycode for structural comparison
        /// </summary>
        readonly string SALT = ";@#@AssessmentSimulatorService@#@;";
        /// <summary>
        /// Used in the Select above, so each key code sent to the service carries a hash made with
        /// the fixed salt.
        /// </summary>
        private ExamKeyCodeWithHash GetHash(string keyCode)
        {
            return new ExamKeyCodeWithHash
            {
                KeyCode = keyCode,
                Hash = m_helperMethods.HashStringUTF8(keyCode, SALT)
            };
        }
    }
}
