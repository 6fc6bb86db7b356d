/*
 * Password-based Rijndael encryption for files, strings and byte arrays, plus a SHA-1 hex
 * checksum. Encryption is the public entry point. Its file overloads read the whole input file,
 * pass the bytes to Utility, write the result and report the outcome as a small XML string. Its
 * string overloads wrap the bytes in Base64, and its byte overloads pass straight through. Utility
 * derives a 256-bit key from the password with SHA-256 and a 16-byte IV from its own fixed field,
 * runs CBC with PKCS7 padding, and signals any failure by returning an empty array, which callers
 * test with Length > 0.
 */
namespace Surpass.Common.Encryption.FenreLia
{
    #region Imports

    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    using Surpass.Common.Utility.Xml;

    #endregion

    #region interface ICheckSum

    /// <summary>
    /// Produces hex SHA-1 digests; each instance reuses one hash provider for every call.
    /// </summary>
    public class CheckSum
    {
        #region Constuctors
        #endregion

        #region Local Variables

        /// <summary>
        /// ComputeHash leaves its result in this provider's Hash property, which the method reads
        /// straight afterwards.
        /// </summary>
        private readonly SHA1CryptoServiceProvider _sHA1Provider = new SHA1CryptoServiceProvider();

        #endregion

        #region Externally DeFined Methods

        /// <summary>
        /// Returns the SHA-1 of myBytes as lowercase hex, two digits per byte, so the 20-byte hash
        /// becomes a 40-character string; null or empty input returns an empty string, and the
        /// array itself is never reassigned despite ref.
        /// </summary>
        public string GetSHA1CheckSumFromByteArray(ref byte[] myBytes)
        {
            byte[] sHash = null;
            int index = 0;
            var sb = new StringBuilder();
            const string str = "";

            if (myBytes == null || myBytes.Length == 0)
            {
                return str + sb;
            }

            _sHA1Provider.ComputeHash(myBytes);

            if (_sHA1Provider != null)
            {
                sHash = _sHA1Provider.Hash;
            }

            // Each byte is formatted with x2, e.g. 0x0A gives "0a" and 0xFF gives "ff", so leading
            // zeros are kept and every byte adds exactly two characters.
            while (index < sHash.Length)
            {
                var b1 = (byte)sHash.GetValue(index);
                sb.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:x2}", b1));
                index++;
            }

            string s = str + sb;

            return s;
        }
        #endregion
    }
    #endregion

    #region interface IEncryption

    public class Encryption
    {
        private Utility _encryptionUtility;

        #region Externally Defined Methods

        public Encryption()
        {
            _encryptionUtility = new Utility();
        }

        /// <summary>
        /// Reads all of fileIn, encrypts it with password and writes the ciphertext to fileOut,
        /// replacing any existing file. Any exception, such as a missing input file, is caught and
        /// returned as Errorcode1 with its message, so callers must inspect the returned XML rather
        /// than catch.
        /// </summary>
        public string Encrypt(string fileIn, string fileOut, string password)
        {
            byte[] filebytes;
            string encryptedString;

            try
            {
                var fileToEncrypt = new FileStream(fileIn, FileMode.Open, FileAccess.Read);

                filebytes = new byte[fileToEncrypt.Length];
                // Reads the whole file in one call into a buffer sized from the stream length;
                // Convert.ToInt32 throws for lengths above int.MaxValue, which the catch turns
                // into an error result.
                fileToEncrypt.Read(filebytes, 0, System.Convert.ToInt32(fileToEncrypt.Length));
                fileToEncrypt.Close();

                filebytes = _encryptionUtility.Encrypt(filebytes, password);

                // Utility returns an empty array on any failure; an empty input file still yields
                // 16 bytes here because PKCS7 always adds a padding block.
                if (filebytes.Length > 0)
                {
                    // File Write
                    var fosNew = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
                    fosNew.SetLength(0);
                    fosNew.Write(filebytes, 0, filebytes.Length);
                    fosNew.Close();

                    encryptedString = ConstructReturnXml(ErrorCode.Errorcode0, string.Empty);
                }
                else
                {
                    encryptedString = ConstructReturnXml(ErrorCode.Errorcode1, ErrorCode.ErrorString2);
                }
            }
            catch (Exception e)
            {
                encryptedString = ConstructReturnXml(ErrorCode.Errorcode1, e.Message);
            }

            return encryptedString;
        }

        /// <summary>
        /// Mirror of the file Encrypt: reads fileIn, decrypts with password, writes the plaintext
        /// to fileOut and reports the outcome as result XML.
        /// </summary>
        public string Decrypt(string fileIn, string fileOut, string password)
        {
            byte[] filebytes;
            string decryptedString;

            try
            {
                var fileToDecrypt = new FileStream(fileIn, FileMode.Open, FileAccess.Read);

                filebytes = new byte[fileToDecrypt.Length];
                fileToDecrypt.Read(filebytes, 0, System.Convert.ToInt32(fileToDecrypt.Length));
                fileToDecrypt.Close();

                filebytes = _encryptionUtility.Decrypt(filebytes, password);

                // An empty result is treated as failure, so a file whose plaintext was empty is
                // also reported as Errorcode1.
                if (filebytes.Length > 0)
                {
                    // File Write
                    var fosNew = new FileStream(fileOut, FileMode.OpenOrCreate, FileAccess.Write);
                    // OpenOrCreate keeps an existing file's bytes, so truncating to zero stops a
                    // longer old file leaving stale data after the new content.
                    fosNew.SetLength(0);
                    fosNew.Write(filebytes, 0, filebytes.Length);
                    fosNew.Close();

                    decryptedString = ConstructReturnXml(ErrorCode.Errorcode0, string.Empty);
                }
                else
                {
                    decryptedString = ConstructReturnXml(ErrorCode.Errorcode1, ErrorCode.EncryptionError);
                }
            }
            catch (Exception e)
            {
                decryptedString = ConstructReturnXml(ErrorCode.Errorcode1, e.Message);
            }

            return decryptedString;
        }

        /// <summary>
        /// Encodes with the ANSI Default encoding unless utf8 is true, encrypts, and returns
        /// Base64, or null if Utility failed; Decrypt must be called with the same utf8 flag to get
        /// the same text back.
        /// </summary>
        public string Encrypt(string stringToEncrypt, string password, bool utf8 = false)
        {
            var encryptedByteArray = utf8 == false ? Encoding.Default.GetBytes(stringToEncrypt) : Encoding.UTF8.GetBytes(stringToEncrypt);

            encryptedByteArray = _encryptionUtility.Encrypt(encryptedByteArray, password);

            return encryptedByteArray.Length > 0 ? Convert.ToBase64String(encryptedByteArray) : null;
        }

        public string Decrypt(string stringToDecrypt, string password, bool utf8 = false)
        {
            // Invalid Base64 throws FormatException here, and this method does not catch it.
            var decryptedByteArray = Convert.FromBase64String(stringToDecrypt);

            var decryptedString = _encryptionUtility.Decrypt(decryptedByteArray, password);

            // Null on failure; otherwise the plaintext bytes are decoded with UTF-8 or Default
            // according to the utf8 flag.
            return decryptedString.Length > 0 ? utf8 ? Encoding.UTF8.GetString(decryptedString) : Encoding.Default.GetString(decryptedString) : null;
        }

        /// <summary>
        /// Unlike the file and string overloads, failure reaches the caller as the empty array from
        /// Utility rather than as null or XML.
        /// </summary>
        public byte[] Encrypt(byte[] byteArrayToEncrypt, string password)
        {
            return _encryptionUtility.Encrypt(byteArrayToEncrypt, password);
        }

        public byte[] Decrypt(byte[] byteArrayToDecrypt, string password)
        {
            return _encryptionUtility.Decrypt(byteArrayToDecrypt, password);
        }
        #endregion

        #region Local Methods

        /// <summary>
        /// Builds the result XML with resultValue and errorString elements by plain concatenation,
        /// inserting both arguments exactly as given.
        /// </summary>
        internal string ConstructReturnXml(string errorCode, string errorString)
        {
            var xml = "<result><resultValue>" + errorCode + "</resultValue><errorString>" + errorString + "</errorString></result>";
            return xml;
        }
        #endregion
    }

    #endregion

    #region internal class Utility

    internal class Utility
    {
        /// <summary>
        /// Used only as input to GenerateSecretIvFromPass, so the IV does not depend on the
        /// password and is the same for every call.
        /// </summary>
        private readonly string _iV = "Ops$Surpass1";

        #region Externally Defined Methods

        /// <summary>
        /// Builds a new Rijndael object per call from the password and encrypts in one
        /// TransformFinalBlock; any exception is swallowed and reported as an empty array.
        /// </summary>
        internal byte[] Encrypt(byte[] toEncryptArray, string key)
        {
            byte[] returnArray;

            try
            {
                RijndaelManaged rmCrypto = CreateEncryptorObject(key);

                toEncryptArray = rmCrypto.CreateEncryptor(rmCrypto.Key, rmCrypto.IV).TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                returnArray = toEncryptArray;
            }
            catch (Exception)
            {
                returnArray = new byte[0];
            }

            return returnArray;
        }

        internal byte[] Decrypt(byte[] toDecryptArray, string key)
        {
            byte[] returnArray;

            try
            {
                RijndaelManaged rmCrypto = CreateEncryptorObject(key);

                toDecryptArray = rmCrypto.CreateDecryptor(rmCrypto.Key, rmCrypto.IV).TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);

                returnArray = toDecryptArray;
            }
            catch (CryptographicException)
            {
                // After a CryptographicException, up to five attempts go through
                // DecryptionHelperMethod, which strips one trailing zero byte from toDecryptArray
                // through ref and retries the decryption; the array as it then stands is returned
                // once the helper's uppercased result starts with SpecialValue4.
                for (int iNow = 0; iNow < 5; iNow++)
                {
                    if (DecryptionHelperMethod(ref toDecryptArray, key).ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith(SpecialDecryptionValues.SpecialValue4, StringComparison.InvariantCulture))
                    {
                        returnArray = toDecryptArray;
                        return returnArray;
                    }
                }

                // No attempt matched, so failure is reported as an empty array, as for every other
                // exception.
                returnArray = new byte[0];
            }
            catch (Exception)
            {
                returnArray = new byte[0];
            }

            return returnArray;
        }
        #endregion
        #region Local Methods

        /// <summary>
        /// SHA-256 of the UTF-8 password gives exactly 32 bytes, matching the 256-bit KeySize set
        /// in CreateEncryptorObject.
        /// </summary>
        private static byte[] GenerateSecretKeyFromPass(string key)
        {
            byte[] result;

            var passwordBytes = Encoding.UTF8.GetBytes(key);

            var passwordSH256 = new SHA256Managed();

            result = passwordSH256.ComputeHash(passwordBytes);

            passwordSH256.Clear();

            return result;
        }

        /// <summary>
        /// SHA-1 gives 20 bytes, too long for the 16-byte block. The hash is Base64-encoded to 28
        /// characters and cut to its first 16. Re-encoding those ASCII characters as UTF-8 gives
        /// exactly 16 bytes.
        /// </summary>
        private static byte[] GenerateSecretIvFromPass(string key)
        {
            byte[] secreteIVByteArray;
            string sha1HashStr;
            var passwordBytesForIV = Encoding.UTF8.GetBytes(key);

            var sha1Crytographer = new SHA1CryptoServiceProvider();
            secreteIVByteArray = sha1Crytographer.ComputeHash(passwordBytesForIV);

            // In our case this will produce a byte array of 20 chars, hence we need to truncate and take only 16 chars for IV
            if (secreteIVByteArray.Length > 16)
            {
                sha1HashStr = Convert.ToBase64String(secreteIVByteArray).Substring(0, 16);
                secreteIVByteArray = Encoding.UTF8.GetBytes(sha1HashStr);
            }

            return secreteIVByteArray;
        }

        /// <summary>
        /// KeySize is set before Key, and the 32-byte key fits it; BlockSize stays at its 128-bit
        /// default so the 16-byte IV fits. Decrypt only works because Encrypt builds an identical
        /// object from the same password.
        /// </summary>
        private RijndaelManaged CreateEncryptorObject(string key)
        {
            RijndaelManaged rmCrypto;
            rmCrypto = new RijndaelManaged
            {
                KeySize = 256,
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                Key = GenerateSecretKeyFromPass(key),
                IV = GenerateSecretIvFromPass(_iV) // I am setting the IV here
            };

            return rmCrypto;
        }

        /// <summary>
        /// Acts only when the last byte is zero. It decodes with Encoding.Default, drops the final
        /// character, re-encodes and tries to decrypt that shorter array. On success nKeyArray
        /// holds the plaintext and an empty string is returned; on failure it recurses to strip the
        /// next trailing zero. A non-zero last byte ends the chain with an empty string.
        /// </summary>
        private string DecryptionHelperMethod(ref byte[] nKeyArray, string key)
        {
            ICryptoTransform ictDecryptor;
            string toRemoteCharsString;
            byte[] originalBuffer;
            byte[] tempArray;

            if (nKeyArray[nKeyArray.Length - 1] == 0)
            {
                RijndaelManaged rmCrypto = CreateEncryptorObject(key);

                // Convert from Byte Array to string (Excluding Trailing Zeros)
                toRemoteCharsString = Encoding.Default.GetString(nKeyArray);

                // Remove Trailing Zero Char
                toRemoteCharsString = toRemoteCharsString.Substring(0, toRemoteCharsString.Length - 1);

                // Convert from string to Byte Array
                tempArray = Encoding.Default.GetBytes(toRemoteCharsString);

                // Rebuild the buffer
                originalBuffer = new byte[toRemoteCharsString.Length];

                // Now Decrypt
                ictDecryptor = rmCrypto.CreateDecryptor(rmCrypto.Key, rmCrypto.IV);

                // Now load with oringinal buffer
                nKeyArray = tempArray;

                try
                {
                    nKeyArray = ictDecryptor.TransformFinalBlock(nKeyArray, 0, nKeyArray.Length);
                    toRemoteCharsString = string.Empty;
                }
                catch
                {
                    toRemoteCharsString = DecryptionHelperMethod(ref nKeyArray, key);
                }
            }
            else
            {
                return string.Empty;
            }

            return toRemoteCharsString;
        }
        #endregion

    }
    #endregion
}
