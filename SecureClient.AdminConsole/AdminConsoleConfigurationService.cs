namespace SecureClient.AdminConsole
{
    using System.Data;
    using System.Globalization;
    using System.Linq;

    using SecureClient.AdminConsole.Interfaces;
    using SecureClientCore.Data;
    using SecureClientCore.Enums;
    using SecureClientCore.Local;

    public class AdminConsoleConfigurationService : IAdminConsoleConfigurationService
    {
        #region Fields

        private readonly SecureClientCore.Data.IData _data;

        private readonly ICLocalAdmin _localAdmin;

        private readonly ISecureAssessSettingsStorage _secureAssessSettingsStorage;
        #endregion

        public AdminConsoleConfigurationService(ICLocalAdmin localAdmin, SecureClientCore.Data.IData data, ISecureAssessSettingsStorage saSettingsStorage)
        {
            _localAdmin = localAdmin;
            _data = data;
            _secureAssessSettingsStorage = saSettingsStorage;
        }

        #region Implementation of IAdminConsoleConfigurationService

        /// <summary>
        /// Check if Offline distribution allowed.
        /// </summary>
        /// <returns>switched on/off (bool).</returns>
        public bool IsOfflineDistributionAllowed()
        {
            bool? offlineDistributionEnabled = _secureAssessSettingsStorage.IsOfflineDistributionEnabled;

            return offlineDistributionEnabled.GetValueOrDefault() == true && offlineDistributionEnabled.HasValue;
        }

        /// <summary>
        /// Gets the distribution method.
        /// </summary>
        /// <returns>Distribution method.</returns>
        public DistributionMethod GetCurrentDistributionMethod()
        {
            return _data.GetDistributionMethod();
        }

        /// <summary>
        /// Sets the distribution method as per provided value.
        /// </summary>
        /// <param name="method"> The method. </param>
        public void SetDistributionMethod(DistributionMethod method)
        {
            if (method == DistributionMethod.None)
            {
                return;
            }

            DistributionMethod currentDistributionMethod = _data.GetDistributionMethod();
            
            if (currentDistributionMethod == method)
            {
                return;
            }

            var allExamKeycodes = _data.GetAllExamKeycodes();
            var submittedExamKeycodes = _data.GetSubmittedExamKeycodes();

            var noUnsumittedKeycodes = !allExamKeycodes.Except(submittedExamKeycodes).Any();
            var anySubmmitedExams = submittedExamKeycodes.Any();

            // if unsynced and the exam has submitted data, need to delete the old downloaded exam content to allow sync in offline mode (default for online) 
            if (allExamKeycodes.Any() && noUnsumittedKeycodes && anySubmmitedExams)
            {
                _localAdmin.DeleteExams(allExamKeycodes.ToArray());
            }

            // Check to see if we have a set of keycodes to delete - exams will now be stored against items
            if (!allExamKeycodes.Any())
            {
                DataTable distinctKeycodes = _data.GetKeycodesForItems();
                if (distinctKeycodes.Rows.Count > 0)
                {
                    var keycodeArray = distinctKeycodes.AsEnumerable().Select(r => r.Field<string>("keycode")).Distinct().ToArray();

                    if (keycodeArray.Any())
                    {
                        _localAdmin.DeleteExams(keycodeArray);
                    }
                }

                _data.CleanContent();
            }

            DataTable dataTable = _data.GetItems();
            if (dataTable != null
                && dataTable.Rows.Count > 0
                && (currentDistributionMethod != DistributionMethod.None || method != DistributionMethod.Online))
            {
                // #7703
                throw new SecureClientCore.CCoreException(SecureClientCore.EErrorCodes.ERROR_CONTENT_ALREADY_EXISTS);
            }

            var stringValue = ((int)method).ToString(CultureInfo.InvariantCulture);
            _data.SetDistributionMethod(stringValue);
        }

        #endregion
    }
}
