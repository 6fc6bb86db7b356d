/*
 * Encrypts and decrypts byte arrays with Rijndael in CBC mode with PKCS7 padding. The 256-bit key
 * is the SHA-256 hash of the password, and the IV is derived from a fixed string held in the
 * class. Each call builds a fresh cipher object from the password, so matching passwords give
 * matching key and IV for both directions. Failures come back as an empty array rather than as
 * exceptions. When decryption raises a CryptographicException, a fallback trims trailing zero
 * bytes and retries.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace ZALNOLIA.Utilities.Encryption
{
    internal class CUtility
    {
        /// <summary>
        /// This text is hashed into the IV for every encrypt and decrypt, so changing it makes
        /// previously encrypted data undecryptable.
        /// </summary>
        private readonly string m_IV = "J552dfoubgnzsorgn4Fli46lb7jh4o57nup9gsh9mnswjhg56aq19";

        internal byte[] Encrypt(byte[] arrayToBeEncrypted, string password)
        {
            try
            {
                RijndaelManaged cryptoServiceProvider = CreateEncryptorObject(password);
                ICryptoTransform transform = cryptoServiceProvider.CreateEncryptor(
                    cryptoServiceProvider.Key, cryptoServiceProvider.IV);
                // The whole array is transformed in one final block and padded to a multiple of 16
                // bytes, e.g. 5 bytes of input give 16 and 16 bytes give 32.
                arrayToBeEncrypted =
                    transform.TransformFinalBlock(
                            arrayToBeEncrypted, 0, arrayToBeEncrypted.Length);
                return arrayToBeEncrypted;
            }
            catch (Exception)
            {
                // Any exception, such as null input, becomes an empty array that callers test by
                // Length.
                return new byte[0];
            }
        }
        internal byte[] Decrypt(byte[] arrayToBeDecrypted, string password)
        {
            try
            {
                RijndaelManaged cryptoServiceProvider = CreateEncryptorObject(password);
                ICryptoTransform transform = cryptoServiceProvider
                           .CreateDecryptor(cryptoServiceProvider.Key, cryptoServiceProvider.IV);
                arrayToBeDecrypted =
                        transform.TransformFinalBlock(
                                arrayToBeDecrypted, 0, arrayToBeDecrypted.Length);
                return arrayToBeDecrypted;
            }
            catch (CryptographicException)
            {
                // The fallback calls DecryptionHelperMethod up to five times; the helper changes
                // the array through ref, so each pass sees the trimmed array from the pass before.
                string result = "";
                for (int counter = 0; counter < 5; counter++)
                {
                    result = DecryptionHelperMethod(ref arrayToBeDecrypted, password);
                    // The helper signals success only through its "<success" marker string,
                    // compared case-insensitively.
                    if (result.ToLower().StartsWith("<success"))
                    {
                        return arrayToBeDecrypted;
                    }
                }

                return new byte[0];
            }
            catch (Exception)
            {
                // Any other exception, such as null input, yields the same empty-array failure
                // signal.
                return new byte[0];
            }
        }

        private RijndaelManaged CreateEncryptorObject(string password)
        {
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            // The key size is set before the key is assigned, and the 32-byte SHA-256 digest
            // matches it; the block size keeps its default of 128 bits, so the IV must be 16
            // bytes.
            rijndaelManaged.KeySize = 256;
            rijndaelManaged.Mode = CipherMode.CBC;
            rijndaelManaged.Padding = PaddingMode.PKCS7;

            rijndaelManaged.Key = GenerateSecretKeyFromPass(password);
            rijndaelManaged.IV = GenerateSecretIvFromPass(m_IV);
            return rijndaelManaged;
        }
        private byte[] GenerateSecretKeyFromPass(string passwordToHash)
        {
            byte[] passwordBytesKey = Encoding.UTF8.GetBytes(passwordToHash);
            byte[] generatedKey;

            SHA256 mySHA256 = new SHA256Managed();
            // SHA-256 of the UTF-8 password bytes always gives 32 bytes, whatever the password's
            // length.
            generatedKey = mySHA256.ComputeHash(passwordBytesKey);
            mySHA256.Clear();
            return generatedKey;
        }
        /// <summary>
        /// Needs a 16-byte IV, but SHA-1 gives 20 bytes. The digest is therefore Base64-encoded
        /// into 28 characters, and the first 16 of them are taken as UTF-8 bytes; Base64 characters
        /// are ASCII, so this gives exactly 16 bytes.
        /// </summary>
        private byte[] GenerateSecretIvFromPass(string ivToHash)
        {
            byte[] ivBytesKey = Encoding.UTF8.GetBytes(ivToHash);
            byte[] generatedIv;
            byte[] my390Key = new byte[16];

            SHA1CryptoServiceProvider mSha1 = new SHA1CryptoServiceProvider();
            generatedIv = mSha1.ComputeHash(ivBytesKey);
            // This test always holds for SHA-1, so the Base64 path is the one that produces the
            // IV.
            if (generatedIv.Length > 16)
            {
                string asBase64 = System.Convert.ToBase64String(generatedIv);
                string stringAs390Key = asBase64.Substring(0, 16);
                my390Key = Encoding.UTF8.GetBytes(stringAs390Key);
                generatedIv = my390Key;
            }
            return generatedIv;
        }
        /// <summary>
        /// Handles cipher text that ends in zero bytes. If the last byte is 0x00, the method drops
        /// one byte and tries to decrypt again, recursing on failure. Once the last byte is
        /// non-zero it reports an error instead.
        /// </summary>
        private string DecryptionHelperMethod
                                (ref byte[] arrayToBeDecrypted, string password)
        {
            if (arrayToBeDecrypted[arrayToBeDecrypted.Length - 1] == 0x00)
            {
                RijndaelManaged cryptoServiceProvider = CreateEncryptorObject(password);
                ICryptoTransform transform = cryptoServiceProvider
                           .CreateDecryptor(cryptoServiceProvider.Key, cryptoServiceProvider.IV);

                // The last byte is removed through a text round trip with Encoding.Default:
                // decode, drop the final character, then encode again.
                string tempString = Encoding.Default.GetString(arrayToBeDecrypted);
                tempString = tempString.Substring(0, tempString.Length - 1);
                byte[] tempArray = new byte[tempString.Length];
                tempArray = Encoding.Default.GetBytes(tempString);
                // The trimmed array replaces the caller's array through ref before the attempt, so
                // the trim also carries into the recursion and back to Decrypt.
                arrayToBeDecrypted = tempArray;
                try
                {
                    arrayToBeDecrypted =
                            transform.TransformFinalBlock(
                                    arrayToBeDecrypted, 0, arrayToBeDecrypted.Length);
                    return "<success/>";
                }
                catch
                {
                    // The recursion stops when decryption succeeds or when the array no longer
                    // ends in a zero byte.
                    return DecryptionHelperMethod(ref arrayToBeDecrypted, password);
                }
            }
            else
            {
                // Any string that does not start with "<success" counts as failure in Decrypt's
                // retry loop.
                return "<error>decryption failed</error>";
            }
        }
    }
}
