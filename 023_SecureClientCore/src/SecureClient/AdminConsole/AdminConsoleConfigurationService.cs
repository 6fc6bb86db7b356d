/*
 * Changes the stored exam distribution method, but only when offline distribution is enabled in
 * the assessment settings storage. A real change first removes local exams through the local admin
 * service. It then removes the parent exams of stored item keycodes and cleans content. The switch
 * is refused if items remain, unless the old or the new method is RemoteTest. The read methods
 * pass straight through to the data layer.
 */
namespace SecureClient.AdminConsole
{
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using SecureClientCore;
    using SecureClientCore.Data;
    using SecureClientCore.Enums;
    using SecureClientCore.Local;
    using Interfaces;

    public class AdminConsoleConfigurationService : IAdminConsoleConfigurationService
    {
        private readonly IData _data;
        private readonly ICLocalAdmin _localAdmin;
        private readonly ISecureAssessSettingsStorage _secureAssessSettingsStorage;

        public AdminConsoleConfigurationService(ICLocalAdmin localAdmin, IData data, ISecureAssessSettingsStorage saSettingsStorage)
        {
            _localAdmin = localAdmin;
            _data = data;
            _secureAssessSettingsStorage = saSettingsStorage;
        }

        /// <summary>
        /// Is offline distribution allowed
        /// </summary>
        /// <returns>true/false value if offline distribution is allowed</returns>
        public bool IsOfflineDistributionAllowed()
        {
            return _secureAssessSettingsStorage.IsOfflineDistributionEnabled == true;
        }

        /// <summary>
        /// Gets distribution method
        /// </summary>
        /// <returns>The current distribution method</returns>
        public DistributionMethod GetCurrentDistributionMethod()
        {
            return _data.GetDistributionMethod();
        }

        /// <summary>
        /// Sets distribution method
        /// </summary>
        /// <param name="method">The distribution method to set</param>
        public void SetDistributionMethod(DistributionMethod method)
        {
            // When offline distribution is not allowed, the method returns without error, so the
            // caller gets no signal that nothing changed.
            if (!IsOfflineDistributionAllowed()) return;

            DistributionMethod currentMethod = _data.GetDistributionMethod();
            // Setting the method that is already stored is a no-op: nothing is deleted or written.
            if (currentMethod != method)
            {
                List<string> examKeycodes = _data.GetAllExamKeycodes();
                //All submitted exams
                List<string> examKeycodesForSubmitted = _data.GetSubmittedExamKeycodes();

                // With all = {A,B,C} and submitted = {B}, A and C are unsubmitted, so both flags
                // are true and all three exams are deleted, B included; with no submitted exams,
                // nothing is deleted here.
                bool hasExamsToDelete = examKeycodes.Except(examKeycodesForSubmitted).Any();
                bool hasExistingSubmittedExams = examKeycodesForSubmitted.Any();

                //If there are exams and not all of them are submitted
                if (examKeycodes.Any() && hasExamsToDelete && hasExistingSubmittedExams)
                {
                    if (hasExistingSubmittedExams)
                        _localAdmin.DeleteExams(examKeycodes.ToArray());
                }

                if (examKeycodes.Any())
                {
                    DataTable keycodesForItems = _data.GetKeycodesForItems();
                    if (keycodesForItems.Rows.Count > 0)
                    {
                        // Rows with parents X, X, Y give {X, Y}, so each parent exam is deleted
                        // once.
                        string[] extraKeycodes = keycodesForItems.AsEnumerable().Select(x => x.Field<string>("parent_exam_keycode")).Distinct().ToArray();
                        if (extraKeycodes.Any())
                        {
                            _localAdmin.DeleteExams(extraKeycodes);
                        }
                    }
                    // Content is cleaned whenever any exam existed, even if the item table had no
                    // rows.
                    _data.CleanContent();
                }
                
                // This check runs after the deletions, which stay done even if the exception below
                // is thrown.
                DataTable itemsDB = _data.GetItems();
                //Only stop if there are items, as we only read this when we connect again
                if (itemsDB != null && itemsDB.Rows.Count > 0 && currentMethod != DistributionMethod.RemoteTest && method != DistributionMethod.RemoteTest)
                {
                    throw new CCoreException(EErrorCodes.ECannotChangeDistributionMethodWhenThereIsContent);
                }
                // The enum is stored as its integer text with the invariant culture, so a value of
                // 2 becomes "2".
                _data.SetDistributionMethod(((int)method).ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
