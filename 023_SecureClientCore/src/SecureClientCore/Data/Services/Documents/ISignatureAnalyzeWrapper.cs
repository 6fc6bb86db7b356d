/*
 * Checks a file stream's type against its name, and whether checking applies.
 */
namespace SecureClientCore.Data.Services.Documents
{
    public interface ISignatureAnalyzeWrapper
    {
        bool CheckType(System.IO.Stream file, string fileName);
        bool SupportSignatureCheck(string fileName);
    }
}
