/*
 * Downloads a style profile for a keycode and token, and builds an exam-instance report URL, both
 * returned as strings.
 */
namespace SecureClientCore.StyleProfile
{
    public interface IStyleProfileController
    {
        string DownloadStyleProfile(string token, string keyCode, int secureAssessProfileId, int itemBankStyleProfileId, int itemBankStyleProfileVersion);
        string GetStyleProfileReportUrl(string token, string keyCode, int examInstance, string hash);
    }
}
