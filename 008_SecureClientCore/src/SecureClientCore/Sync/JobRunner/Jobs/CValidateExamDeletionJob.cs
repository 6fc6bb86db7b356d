/*
 * Sends a set of exam key codes to the central assessment service and, for each key code that
 * comes back, sets the local can-be-deleted flag. RunForReal points the data access at the stored
 * suffix, passes the key code list to CheckExamsStateOnCentral, and calls SetCanBeDeleted with
 * true for every key code in the reply. Any exception is logged and stored as a CSyncError with
 * code -1 and an empty key code.
 */
using SecureClientCore.AssessmentService;
using SecureClientCore.Data;
using SecureClientCore.Logging;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public class CValidateExamDeletionJob : CJob
    {
        private IData m_dataAccess;
        private readonly IAssessmentService m_assessmentService;
        private readonly IHelperMethods m_helperMethods;
        private readonly string SALT;

        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        public override void Run(IData dataRef, IServiceFactory serviceFactoryRef)
        {
            try
            {
                RunForReal(dataRef, serviceFactoryRef);
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e);
                CSyncError newErrorInfoObject = new CSyncError(-1, e.Message, string.Empty, e);
                m_errors.Add(newErrorInfoObject);
            }
        }

        private readonly string _suffix;
        private readonly List<string> _examsToCheck;

        private void RunForReal(IData dataAccess, IServiceFactory serviceFactory)
        {
            m_dataAccess = dataAccess;
            m_dataAccess.ChangeToPointAtSuffix(_suffix);
            List<string> validateExamList = new List<string>();
            var checkedExamList = CheckExamsStateOnCentral(_examsToCheck, serviceFactory);
            validateExamList.AddRange(checkedExamList);
            foreach (var item in validateExamList)
            {
                m_dataAccess.SetCanBeDeleted(item, true);
            }


        }

        /// <summary>
        /// Returns an empty list, so nothing gets marked, in four cases: the key code list is
        /// empty, its first entry is blank, no service is returned, or the call reports a nonzero
        /// error code.
        /// </summary>
        private List<string> CheckExamsStateOnCentral(List<string> examKeyCodes, IServiceFactory serviceFactory)
        {
            List<String> examList = new List<string>();

            // The first key code, not a separate server name, is what GetAssessmentService
            // receives as the exam server.
            string examServer = examKeyCodes.FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(examServer))
            {
                IAssessmentService manageIndivAssessSvc = serviceFactory.GetAssessmentService(examServer);
                if (manageIndivAssessSvc != null)
                {
                    // Every key code is sent paired with a hash of itself made by HashStringUTF8
                    // with SALT.
                    CResult result = new CResult(manageIndivAssessSvc.CheckExamsState(examKeyCodes.Select(ex => new ExamKeyCodeWithHash()
                    {
                        KeyCode = ex,
                        Hash = m_helperMethods.HashStringUTF8(ex, SALT),
                    }).ToArray()));

                    if (result.ErrorCode == 0)
                    {
                        // The value of every ExamKeyCode element anywhere in the result is
                        // collected. For example, sending three key codes and getting two
                        // ExamKeyCode elements back marks only those two.
                        var nodeList = XElement.Parse(result.Result.OuterXml).Descendants("ExamKeyCode").Select(x => x.Value).ToList();
                        examList = nodeList;
                    }
                    else
                    {
                        CSyncError newErrorInfoObject = new CSyncError(ErrorCodes.GETTING_COLLECTION_INFO_FAILED, ErrorMessages.FAILED_CONNECT_CENTRAL);
                        m_errors.Add(newErrorInfoObject);
                        return examList;
                    }
                }
            }

            return examList;
        }
    }
}
