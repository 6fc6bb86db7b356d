/*
 * Adapts a set of host callbacks, all supplied once through the constructor, into a flat object of
 * public methods whose arguments and results are strings, booleans, ints and enum values. Each
 * method forwards to exactly one stored delegate. The only work done here is conversion at that
 * boundary: login and exam results are serialised to JSON, a plain password is wrapped in a
 * SecureString, and object arrays of key codes become string arrays. No state is kept beyond the
 * delegates, so the methods can be called in any order.
 */
using System;
using System.Linq;
using System.Security;
using SecureClientCore.Enums;
using SecureClient.AdminConsole.Models;
using Newtonsoft.Json;
using SecureClient.AdminConsole.Responses;
using SecureClient.AdminConsole.Utility;

namespace ZALNOLIA.Surpass.SecureClient.AdminConsoleForm.ChromeJsWrappers
{
    public class AdminConsoleCoreWrapper
    {
        /// <summary>
        /// All sixteen delegates are readonly and assigned only in the constructor. None is checked
        /// for null, so a null delegate fails with a NullReferenceException only when its method is
        /// called.
        /// </summary>
        private readonly Action _closeAction;
        private readonly Func<string, string, AwardingOrganisationDto> _addAwardingOrganisation;
        private readonly Func<string> _getAvailableAwardingOrganisations;
        /// <summary>
        /// The password reaches this delegate as a SecureString, not as the plain text that the
        /// public method receives.
        /// </summary>
        private readonly Func<string, string, SecureString, LoginResult> _areUserCredencialsValid;
        private readonly Func<ExamsResponse> _getExams;

        private readonly Action<int, string[], string> _uploadExams;
        private readonly Action<int, string[], string> _uploadFailedExams;
        private readonly Action<string[]> _deleteExams;
        private readonly Action<ReportSettings> _generateCandidateReport;

        private readonly Action<int, DistributionMethod> _openDownloadExamsDialog;
        private readonly Func<bool> _isUserLoginValid;
        private readonly Func<string> _getProductVersion;
        private readonly Func<AwardingOrganisationDto> _getDeferredSecureClient;
        private readonly Func<bool> _isOfflineDistributionAllowed;
        private readonly Func<int> _getCurrentDistributionMethod;
        private readonly Action<DistributionMethod> _setupDistributionMethod;

        public AdminConsoleCoreWrapper(
            Action closeAction,
            Func<string, string, AwardingOrganisationDto> addAwardingOrganisation,
            Func<string> getAvailableAwardingOrganisations,
            Func<string, string, SecureString, LoginResult> areUserCredencialsValid,
            Func<ExamsResponse> getExams,
            Action<int, string[], string> uploadExams,
            Action<int, string[], string> uploadFailedExams,
            Action<string[]> deleteExams,
            Action<ReportSettings> generateCandidateReport,
            Action<int, DistributionMethod> openDownloadExamsDialog,
            Func<bool> isUserLoginValid,
            Func<string> getProductVersion,
            Func<AwardingOrganisationDto> getDeferredSecureClient,
            Func<bool> isOfflineDistributionAllowed,
            Func<int> getCurrentDistributionMethod,
            Action<DistributionMethod> setupDistributionMethod)
        {
            _closeAction = closeAction;
            _getDeferredSecureClient = getDeferredSecureClient;
            _openDownloadExamsDialog = openDownloadExamsDialog;
            _isOfflineDistributionAllowed = isOfflineDistributionAllowed;
            _getExams = getExams;
            _getCurrentDistributionMethod = getCurrentDistributionMethod;
            _uploadExams = uploadExams;
            _getAvailableAwardingOrganisations = getAvailableAwardingOrganisations;
            _addAwardingOrganisation = addAwardingOrganisation;
            _getProductVersion = getProductVersion;
            _generateCandidateReport = generateCandidateReport;
            _uploadFailedExams = uploadFailedExams;
            _deleteExams = deleteExams;
            _setupDistributionMethod = setupDistributionMethod;
            _isUserLoginValid = isUserLoginValid;
            _areUserCredencialsValid = areUserCredencialsValid;
        }

        public AwardingOrganisationDto GetDeferredSecureClient()
        {
            return _getDeferredSecureClient.Invoke();
        }

        public AwardingOrganisationDto AddAwardingOrganisation(string keycode, string instanceUrl)
        {
            return _addAwardingOrganisation.Invoke(keycode, instanceUrl);
        }

        public void Close()
        {
            _closeAction.Invoke();
        }

        public string GetAvailableAwardingOrganisations()
        {
            return _getAvailableAwardingOrganisations.Invoke();
        }

        /// <summary>
        /// Converts the plain password to a SecureString, passes it with the suffix and user name
        /// to the credentials delegate, and returns the resulting LoginResult as a JSON string.
        /// </summary>
        public string areUserCredentialsValid(string suffix, string userName, string plainPsw)
        {
            var password = SecureStringHelper.ToSecureString(plainPsw);
            // The finally block disposes the SecureString even when the delegate or the serialiser
            // throws, and the ?. guards against a null result from the helper.
            try
            {
                return JsonConvert.SerializeObject(_areUserCredencialsValid.Invoke(suffix, userName, password));
            }
            finally
            {
                password?.Dispose();
            }
        }

        public string GetExams()
        {
            var exams = _getExams.Invoke();
            // Properties that are null or equal to their type's default (such as 0 or false) are
            // left out of the JSON, so a reader must treat a missing field as that default.
            var serializeSettings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore
            };
            return JsonConvert.SerializeObject(exams, serializeSettings);
        }

        public bool IsUserLoginValid()
        {
            return _isUserLoginValid.Invoke();
        }

        public bool IsOfflineDistributionAllowed()
        {
            return _isOfflineDistributionAllowed.Invoke();
        }

        /// <summary>
        /// Returns the distribution method as a plain int, while SetupDistributionMethod takes the
        /// DistributionMethod enum.
        /// </summary>
        public int GetCurrentDistributionMethod()
        {
            return _getCurrentDistributionMethod.Invoke();
        }

        public void SetupDistributionMethod(DistributionMethod method)
        {
            _setupDistributionMethod.Invoke(method);
        }

        public string GetProductVersion()
        {
            return _getProductVersion.Invoke();
        }

        public void UploadExams(int id, object[] keyCodes, string suffix)
        {
            // Each key code goes through Convert.ToString, so numbers and strings both arrive as
            // strings; for example { 123, "AB1" } becomes { "123", "AB1" }. A null element becomes
            // an empty string, and a null array throws ArgumentNullException from Select.
            _uploadExams.Invoke(id, keyCodes.Select(Convert.ToString).ToArray(), suffix);
        }

        public void UploadFailedExams(int id, object[] keyCodes, string suffix)
        {
            // Uses the same key code conversion as UploadExams but forwards to the failed-exams
            // delegate.
            _uploadFailedExams.Invoke(id, keyCodes.Select(Convert.ToString).ToArray(), suffix);
        }

        public void DeleteExams(object[] keyCodes)
        {
            _deleteExams.Invoke(keyCodes.Select(Convert.ToString).ToArray());
        }

        public void GenerateCandidateReport(object[] keyCodes, bool showSummary, bool showBreakdown, bool showResultsSlips)
        {
            // Bundles the three display flags and the converted key codes into one ReportSettings
            // object, so the delegate receives a single argument.
            _generateCandidateReport.Invoke(new ReportSettings
            {
                ShowSummary = showSummary,
                ShowBreakdown = showBreakdown,
                ShowResultsSlips = showResultsSlips,
                Keycodes = keyCodes.Select(Convert.ToString).ToArray()
            });
        }

        public void OpenDownloadExamsDialog(int id, DistributionMethod mode)
        {
            _openDownloadExamsDialog.Invoke(id, mode);
        }
    }
}
