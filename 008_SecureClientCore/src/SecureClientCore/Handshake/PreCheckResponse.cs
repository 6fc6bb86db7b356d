/*
 * Settable data holder for a pre-check result, carrying error details, mode and requirement flags,
 * and a challenge string.
 */
namespace SecureClientCore.Handshake
{
    public class PreCheckResponse
    {
        public int ErrorCode { get; set; }
        public string Message { get; set; }
        public int ExamDriverMode { get; set; }
        public bool RequiresSecureBrowser { get; set; }
        public bool RequiresSecureClient { get; set; }
        public string Challenge { get; set; }
    }
}
