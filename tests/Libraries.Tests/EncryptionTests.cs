using ZALNOLIA.Utilities.Encryption;
using Xunit;

namespace Libraries.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void EncryptedStringDecryptsWithTheSamePassword()
        {
            var encryption = new CEncryption();
            var cipher = encryption.Encrypt("secret text", "pwd");
            Assert.NotEqual("secret text", cipher);
            Assert.Equal("secret text", encryption.Decrypt(cipher, "pwd"));
        }
    }
}
