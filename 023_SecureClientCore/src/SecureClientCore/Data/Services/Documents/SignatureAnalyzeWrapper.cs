/*
 * Exposes the two static SignatureAnalyzeHelper checks as instance methods of
 * ISignatureAnalyzeWrapper, passing arguments and results through unchanged.
 */
namespace SecureClientCore.Data.Services.Documents
{
    using System.IO;
    using Surpass.Common.Signature;

    public class SignatureAnalyzeWrapper : ISignatureAnalyzeWrapper
    {
        public bool CheckType(Stream file, string fileName)
        {
            return SignatureAnalyzeHelper.CheckType(file, fileName);
        }

        public bool SupportSignatureCheck(string fileName)
        {
            return SignatureAnalyzeHelper.SupportSignatureCheck(fileName);
        }
    }
}
