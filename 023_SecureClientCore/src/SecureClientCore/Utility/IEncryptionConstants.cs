/*
 * Supplies the standard and advanced encryption keys and an office document password as strings.
 */
namespace SecureClientCore.Utility
{
    public interface IEncryptionConstants
    {
        string GetStandardEncryptionKey();

        string GetAdvancedEncryptionKey();

        string GetPasswordToProtectOfficeDocument();

    }
}
