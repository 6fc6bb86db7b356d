using System.IO;
using System.Text;
using ZALNOLIA.Utilities.Encryption;
using Xunit;

namespace Libraries.Tests
{
    public class EncryptionTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EncryptedStringDecryptsWithTheSamePassword(bool utf8)
        {
            var encryption = new CEncryption();
            var cipher = encryption.Encrypt("secret t\u00e9xt", "pwd", utf8);
            Assert.NotEqual("secret t\u00e9xt", cipher);
            Assert.Equal("secret t\u00e9xt", encryption.Decrypt(cipher, "pwd", utf8));
        }

        [Fact]
        public void WrongPasswordDoesNotGiveThePlainText()
        {
            var encryption = new CEncryption();
            var cipher = encryption.Encrypt("secret text", "pwd");
            string plain;
            try { plain = encryption.Decrypt(cipher, "other"); }
            catch (System.Security.Cryptography.CryptographicException) { plain = null; }
            Assert.NotEqual("secret text", plain);
        }

        [Fact]
        public void FileEncryptionRoundTripsAndReportsMissingInput()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var plain = Path.Combine(dir, "a.txt");
            File.WriteAllText(plain, "exam file");
            var encryption = new CEncryption();

            Assert.Contains("errorCode='0'", encryption.Encrypt(plain, Path.Combine(dir, "a.enc"), "pwd"));
            Assert.Contains("errorCode='0'", encryption.Decrypt(Path.Combine(dir, "a.enc"), Path.Combine(dir, "b.txt"), "pwd"));
            Assert.Equal("exam file", File.ReadAllText(Path.Combine(dir, "b.txt")));
            Assert.Contains("errorCode='1'", encryption.Encrypt(Path.Combine(dir, "none.txt"), Path.Combine(dir, "c.enc"), "pwd"));
        }

        [Fact]
        public void ChecksumIsTheSha1OfTheBytes()
        {
            var bytes = Encoding.ASCII.GetBytes("abc");
            // SHA1("abc") = a9993e36 4706816a ba3e2571 7850c26c 9cd0d89d; each byte is two hex digits.
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", new CCheckSum().GetSHA1CheckSumFromByteArray(ref bytes));
        }
    }
}
