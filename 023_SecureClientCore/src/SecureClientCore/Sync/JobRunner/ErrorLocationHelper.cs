using System.Globalization;

namespace SecureClientCore.Sync.JobRunner
{
    /// <summary>
    /// Names a numbered place in the job runner for its log lines.
    /// </summary>
    internal static class ErrorLocationHelper
    {
        public static string ErrorLocationAsString(int location)
        {
            return "Location " + location.ToString(CultureInfo.InvariantCulture);
        }
    }
}
