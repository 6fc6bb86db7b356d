/*
 * Turns an item folder into a byte package and back; both directions take a SecureString item key,
 * and flags choose which XML files are encrypted or decrypted.
 */
using System.Security;

namespace SecureClientCore.Utility
{
    public interface IExamItemPackager
    {
        byte[] Package(string itemId, int itemVersion, string itemPathRoot, string itemPath, bool encryptXmlFiles,
            SecureString itemEncryptionKey);

        void Unpackage(string itemId, int itemVersion, byte[] itemPackage, string newItemPathRoot, string newItemPath,
            bool advancedEncryption, bool decryptXmlFiles, bool encryptXmlContentForFlash, bool htmlDelivery,
            SecureString itemEncryptionKey);

        byte[] DecryptXmlDataForFlash(string xmlPath);
    }
}
