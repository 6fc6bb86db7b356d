/*
 * Lists the exam start operations and shared state that CCommunications provides, pairing void and
 * Sync forms of the same calls.
 */
using SecureClientCore.CommandLineArgs;

namespace SecureClientCore
{
    public interface ICommunications
    {
        bool IsLockedMode { get; set; }
        /// <summary>
        /// Carries the HTML driver switch data that ValidateKeycodeSync checks for a stored
        /// validation response.
        /// </summary>
        SwitchToHtmlDriverEventArgs _switchToHtmlDriverEventArgs { get; set; }
        string ValidateKeycodeSync(string keycode, string hash, bool isPrecacheMode,
            BatteryKeycode currentKeycodeParams = null);


        void DestroyToken(string token);
        string DestroyTokenSync(string token);

        void ConfirmCandidateDetails(string token, int examInstanceId, string keycode, string hash);
        string ConfirmCandidateDetailsSync(string token, int examInstanceId, string keycode, string hash);

        void GetExamScript(BatteryKeycode currentKeycodeParams);
        string GetExamScriptSync(BatteryKeycode currentKeycodeParams);

        /// <summary>
        /// Has no Sync form and no return value.
        /// </summary>
        void GetExamInstanceStatusFromKeycode(string keycode, string hash);
        void GetExamInstanceStatus();
        string GetExamInstanceStatusSync();
    }
}
