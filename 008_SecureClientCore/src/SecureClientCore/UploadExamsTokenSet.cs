/*
 * Holds the secure client and invigilate tokens as plain settable strings.
 */
namespace SecureClientCore
{
    public class UploadExamsTokenSet
    {
        public string SecureClientToken { get; set; }
        public string InvigilateToken { get; set; }
    }
}
