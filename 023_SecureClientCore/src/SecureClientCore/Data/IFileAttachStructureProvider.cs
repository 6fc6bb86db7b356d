/*
 * Builds the file attach structure string for an exam instance and keycode.
 */
namespace SecureClientCore.Data
{
    public interface IFileAttachStructureProvider
    {
        string GetFileAttachStructure(bool isHtmlResilience, string token, string examInstanceId, string keyCode);
    }
}
