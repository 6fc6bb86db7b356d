/*
 * Encrypts and decrypts files, strings and byte arrays with a password, and computes SHA-1 hex
 * checksums. Encryption is the public entry point: the file overloads read the whole input file,
 * pass its bytes to Utility, write the result and report through a small XML status string, while
 * the string overloads add text encoding and Base64. Utility builds a Rijndael CBC/PKCS7 transform
 * whose key comes from the password and whose IV comes from a fixed string, so any Encrypt/Decrypt
 * pair only has to share the password. Utility reports failure by returning an empty array, and
 * every Encryption caller treats length zero as failure.
 */
using System;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;


namespace Surpass.Common.Encryption.FenreLia
{
    public class CheckSum
    {
        /// <summary>
        /// Hash holds the digest of the most recent ComputeHash on this per-instance provider, so
        /// the two calls below must run back to back on the same instance.
        /// </summary>
        private SHA1CryptoServiceProvider _sHA1Provider = new SHA1CryptoServiceProvider();

        /// <summary>
        /// Returns the SHA-1 digest as 40 uppercase hex characters (20 bytes, two characters each);
        /// null or empty input returns an empty string, and myBytes is never reassigned despite
        /// being passed by ref.
        /// </summary>
        public string GetSHA1CheckSumFromByteArray(ref byte[] myBytes)
        {
            byte[] mlResult = null;
            int mlIndex = 0;

            System.Text.StringBuilder mLStringBuilder = new System.Text.StringBuilder();

            if (myBytes == null || myBytes.Length == 0)
            {
                return mLStringBuilder.ToString();
            }

            _sHA1Provider.ComputeHash(myBytes);
            mlResult = _sHA1Provider.Hash;
            mlIndex = 0;
            while (mlIndex < mlResult.Length)
            {
                byte mlCurrentValue = mlResult[mlIndex];
                // "X2" pads each byte to two uppercase digits, for example 0x0A becomes "0A", and
                // the invariant culture keeps the output the same on every machine.
                mLStringBuilder.Append(string.Format(
                    CultureInfo.InvariantCulture, "{0:X2}",
                    mlCurrentValue));
                mlIndex += 1;
            }

            return mLStringBuilder.ToString();
        }
    }
}

namespace Surpass.Common.Encryption.FenreLia
{
    public class Encryption
    {
        private Utility _encryptionUtility;

        public Encryption()
        {
            _encryptionUtility = new Utility();
        }


        /// <summary>
        /// Returns "&lt;xml&gt;&lt;Result&gt;1&lt;/Result&gt;…" on success, or Result 0 with either
        /// "No Data!" (Utility failed) or the exception message when a file operation throws.
        /// </summary>
        public string Encrypt(string fileIn, string fileOut, string password)
        {
            string lcResult;

            try
            {
                //Read encryption file
                FileStream lcFirstReading = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
                byte[] lcToEncrypt = new byte[lcFirstReading.Length];
                lcFirstReading.Read(lcToEncrypt, 0, Convert.ToInt32(lcFirstReading.Length));
                lcFirstReading.Close();

                //Encrypt string
                lcToEncrypt = _encryptionUtility.Encrypt(lcToEncrypt, password);
                // An empty array is the failure signal from Utility.Encrypt, so no output file is
                // created in that case.
                if (lcToEncrypt.Length != 0)
                {
                    //Write encrypted file to specified output
                    FileStream lcWrittenTextFile = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
                    lcWrittenTextFile.SetLength(0);
                    lcWrittenTextFile.Write(lcToEncrypt, 0, lcToEncrypt.Length);
                    lcWrittenTextFile.Close();
                    lcResult = CreateXMLOutput("1", string.Empty);
                }
                else
                {
                    lcResult = CreateXMLOutput("0", "No Data!");
                }
            }
            catch (Exception ex)
            {
                lcResult = CreateXMLOutput("0", ex.Message);
            }

            return lcResult;
        }

        public string Decrypt(string fileIn, string fileOut, string password)
        {
            string lcResult;

            try
            {
                byte[] lcInputBytes = default(byte[]);

                //Read encryption file
                FileStream lcBytestoDecrypt = new FileStream(fileIn, FileMode.Open, FileAccess.Read);

                lcInputBytes = new byte[lcBytestoDecrypt.Length];
                lcBytestoDecrypt.Read(lcInputBytes, 0, Convert.ToInt32(lcBytestoDecrypt.Length));
                lcBytestoDecrypt.Close();

                //Decrypt string
                lcInputBytes = _encryptionUtility.Decrypt(lcInputBytes, password);

                if (lcInputBytes.Length != 0)
                {
                    //Write decrypted file
                    FileStream lcDecryptedFile = new FileStream(fileOut, FileMode.OpenOrCreate, FileAccess.Write);
                    lcDecryptedFile.SetLength(0);
                    lcDecryptedFile.Write(lcInputBytes, 0, lcInputBytes.Length);
                    lcDecryptedFile.Close();
                    lcResult = CreateXMLOutput("1", string.Empty);
                }
                else
                {
                    lcResult = CreateXMLOutput("0", "No Data!");
                }
            }
            catch (Exception ex)
            {
                lcResult = CreateXMLOutput("0", ex.Message);
            }

            return lcResult;
        }

        /// <summary>
        /// Returns Base64 ciphertext, or null when Utility fails; the same utf8 flag must be passed
        /// to Decrypt, because the text is encoded with Encoding.Default or UTF-8 accordingly.
        /// </summary>
        public string Encrypt(string stringToEncrypt, string password, bool utf8 = false)
        {
            byte[] lcBytes = default(byte[]);
            switch (utf8)
            {
                case false:
                    lcBytes = Encoding.Default.GetBytes(stringToEncrypt);
                    lcBytes = _encryptionUtility.Encrypt(lcBytes, password);
                    break;
                default:
                    lcBytes = Encoding.UTF8.GetBytes(stringToEncrypt);
                    lcBytes = _encryptionUtility.Encrypt(lcBytes, password);
                    break;
            }

            switch (lcBytes.Length != 0)
            {
                case true:
                    return Convert.ToBase64String(lcBytes);

                default:
                    return null;
            }
        }

        public string Decrypt(string stringToDecrypt, string password, bool utf8 = false)
        {
            // Invalid or null Base64 input throws here to the caller, because nothing in this
            // method catches it.
            byte[] lcBytes = Convert.FromBase64String(stringToDecrypt);
            lcBytes = _encryptionUtility.Decrypt(lcBytes, password);
            // Empty output means Utility.Decrypt could not recover the plaintext, and null is
            // returned instead of a string.
            if (lcBytes.Length != 0)
            {
                switch (utf8)
                {
                    case false:
                        return Encoding.Default.GetString(lcBytes);

                    default:
                        return Encoding.UTF8.GetString(lcBytes);
                }
            }

            return null;
        }

        public byte[] Encrypt(byte[] byteArrayToEncrypt, string password)
        {
            return _encryptionUtility.Encrypt(byteArrayToEncrypt, password);
        }

        public byte[] Decrypt(byte[] byteArrayToDecrypt, string password)
        {
            return _encryptionUtility.Decrypt(byteArrayToDecrypt, password);
        }

        /// <summary>
        /// Inserts both values verbatim, for example ("0", "No Data!") gives
        /// "&lt;xml&gt;&lt;Result&gt;0&lt;/Result&gt;&lt;Information&gt;No
        /// Data!&lt;/Information&gt;&lt;/xml&gt;".
        /// </summary>
        internal string CreateXMLOutput(string result, string information)
        {
            string[] mXMLResult ={"<xml>" + "<Result>",result,"</Result>" + "<Information>",information, "</Information>" + "</xml>"};

            return string.Concat(mXMLResult);
        }
    }

    internal class Utility
    {
        /// <summary>
        /// Encrypts the whole input in one TransformFinalBlock call; PKCS7 padding makes the output
        /// the next multiple of 16 bytes, and any exception yields an empty array.
        /// </summary>
        internal byte[] Encrypt(byte[] input, string Pass)
        {
            byte[] lcResult = default(byte[]);

            try
            {
                RijndaelManaged lcRijn = CreateAlgoritym(Pass);
                input = lcRijn.CreateEncryptor(lcRijn.Key, lcRijn.IV).TransformFinalBlock(input, 0, input.Length);
                lcResult = input;
            }

            catch (Exception)
            {
                lcResult = new byte[0];
            }

            return lcResult;
        }


        /// <summary>
        /// Decrypts with the same derived key and IV. On a CryptographicException it tries to
        /// recover input that has trailing zero bytes, and every other failure returns an empty
        /// array.
        /// </summary>
        internal byte[] Decrypt(byte[] input, string Pass)
        {
            byte[] lcResult = default(byte[]);
            int i = 0;

            try
            {
                RijndaelManaged lcRijn = CreateAlgoritym(Pass);
                input = lcRijn.CreateDecryptor(lcRijn.Key, lcRijn.IV)
                    .TransformFinalBlock(input, 0, input.Length);
                lcResult = input;
            }

            //Deal with problem with trailing bytes after decryption
            catch (CryptographicException)
            {
                // Recovery is accepted only when the decoded text, uppercased, starts with
                // "<XML>"; lcTrimmed is replaced through ref by the helper with the decrypted
                // bytes, which are returned.
                for (i = 0; i < 5; i += 1)
                {
                    byte[] lcTrimmed = input;
                    if (CheckWhiteSpaceFromCorruptedResult(ref lcTrimmed, Pass)
                        .ToUpper(CultureInfo.InvariantCulture)
                        .StartsWith("<XML>", StringComparison.InvariantCulture))
                    {
                        return lcTrimmed;
                    }
                }

                lcResult = new byte[0];
            }

            catch (Exception)
            {
                lcResult = new byte[0];
            }

            return lcResult;
        }

        /// <summary>
        /// UTF-8 bytes of the password hashed with SHA-256 give a 32-byte key.
        /// </summary>
        private static byte[] GetSHA256(string str) // Generates the hash
        {
            byte[] btResult = Encoding.UTF8.GetBytes(str);
            SHA256Managed Hasher = new SHA256Managed();
            byte[] btKey = Hasher.ComputeHash(btResult);
            Hasher.Clear();
            return btKey;
        }

        /// <summary>
        /// Despite the name this hashes with SHA-1, giving 20 bytes, so the branch always runs: the
        /// first 16 Base64 characters are ASCII, so UTF-8 turns them into exactly 16 bytes, the
        /// Rijndael block size the IV needs.
        /// </summary>
        private static byte[] GetMD5(string str) // Converts a string to a 16 byte array
        {
            byte[] lcBytes = default(byte[]);
            byte[] btIV = Encoding.UTF8.GetBytes(str);
            SHA1CryptoServiceProvider Hasher = new SHA1CryptoServiceProvider();
            lcBytes = Hasher.ComputeHash(btIV);
            if (lcBytes.Length > 16)
            {
                string lcBaseString =
                    Convert.ToBase64String(lcBytes).Substring(0, 16);
                lcBytes = Encoding.UTF8.GetBytes(lcBaseString);
            }

            return lcBytes;

        }

        /// <summary>
        /// Builds a fresh transform for every call, so encryptors and decryptors never share state
        /// between operations.
        /// </summary>
        private RijndaelManaged CreateAlgoritym(string Pass)
        {
            RijndaelManaged Rijn = new RijndaelManaged();

            Rijn.KeySize = 128;
            Rijn.Mode = CipherMode.CBC;
            Rijn.Padding = PaddingMode.PKCS7;


            // Assigning the 32-byte SHA-256 key also sets KeySize to 256, replacing the 128 set
            // above.
            Rijn.Key = GetSHA256(Pass);
            // The IV depends only on the readonly _iV field, so it is the same for every password
            // and every call.
            Rijn.IV = GetMD5(_iV);
            return Rijn;
        }

        private readonly string _iV = "IV_SEED_PLACEHOLDER";

        /// <summary>
        /// Strips one trailing zero byte per level and retries decryption, recursing until a
        /// decrypt succeeds or the last byte is non-zero; input is updated through ref at each
        /// level, so the caller ends up holding the decrypted bytes or the last trimmed array.
        /// </summary>
        private string CheckWhiteSpaceFromCorruptedResult(ref byte[] input, string Pass)
        {
            string lcResult = String.Empty;
            string funtionReturn = String.Empty;
            byte[] mByteArray = default(byte[]);

            // This is the recursion's stop condition; the returned message never starts with
            // "<XML>", so Decrypt rejects it.
            if (input.Length == 0 || input[input.Length - 1] != 0)
            {
                return "Password may be incorrect!";
            }

            RijndaelManaged Rijn = CreateAlgoritym(Pass);
            ICryptoTransform decryptor = Rijn.CreateDecryptor(Rijn.Key, Rijn.IV);

            // The byte-to-string round trip through Encoding.Default is how the last byte is
            // dropped: the final character stands for the trailing zero byte.
            lcResult = Encoding.Default.GetString(input);
            lcResult = lcResult.Substring(0, lcResult.Length - 1);
            mByteArray = new byte[lcResult.Length];
            mByteArray = Encoding.Default.GetBytes(lcResult);
            input = mByteArray;

            try
            {
                input = decryptor.TransformFinalBlock(input, 0, input.Length);
                funtionReturn = Encoding.Default.GetString(input);
            }
            catch
            {
                // Example: 32 ciphertext bytes plus two zero bytes (34) trims to 33, which is not
                // a multiple of 16 and fails, so this call trims to 32, which decrypts.
                funtionReturn = CheckWhiteSpaceFromCorruptedResult(ref input, Pass);
            }

            return funtionReturn;
        }
    }
}
