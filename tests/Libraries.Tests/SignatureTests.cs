using System;
using System.IO;
using System.Text;
using Surpass.Common.Signature;
using Xunit;

namespace Libraries.Tests
{
    public class SignatureTests
    {
        private static Stream Pdf() => new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4\n% candidate upload\n"));

        [Fact]
        public void UploadedFileIsCheckedAgainstTheTypeItsNameClaims()
        {
            Assert.Equal(FileType.Pdf, SignatureAnalyzeHelper.GetFileType(Pdf()));
            Assert.True(SignatureAnalyzeHelper.CheckType(Pdf(), "answer.PDF"));
            Assert.False(SignatureAnalyzeHelper.CheckType(Pdf(), "answer.png"));
        }

        [Fact]
        public void NamesWithoutASupportedTypeAreRefused()
        {
            Assert.False(SignatureAnalyzeHelper.SupportSignatureCheck("notes"));
            Assert.Throws<NotSupportedException>(() => SignatureAnalyzeHelper.CheckType(Pdf(), "notes"));
        }
    }
}
