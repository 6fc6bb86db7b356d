/*
 * Wraps the internal CUtility cipher for three kinds of input: files, strings and byte arrays. The
 * file overloads read the whole input file, transform it and write the result, then report the
 * outcome as a small XML string with errorCode 0 or 1. The string overloads encode the text to
 * bytes and carry cipher text as Base64, while the byte overloads pass straight through. An empty
 * array from CUtility is the failure signal that every overload tests.
 */
using System;
using System.Text;
using System.IO;

namespace ZALNOLIA.Utilities.Encryption
{
    public class CEncryption
    {
        /// <summary>
        /// One helper is reused by every call; it keeps no per-call state, so calls do not depend
        /// on each other's order.
        /// </summary>
        private CUtility m_EncryptionUtility;
        public CEncryption()
        {
            this.m_EncryptionUtility = new CUtility();
        }
        public string Encrypt(string fileIn, string fileOut, string password)
        {
            try
            {
                FileStream fs = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
                byte[] fsBytes = new byte[fs.Length];
                // The whole file is read in one call, so memory use grows with file size; a file
                // too long for an Int32 length throws and ends up in the catch as errorCode 1.
                fs.Read(fsBytes, 0, Convert.ToInt32(fs.Length));
                fs.Close();

                fsBytes = m_EncryptionUtility.Encrypt(fsBytes, password);
                // CUtility swallows its own exceptions and returns an empty array instead, so only
                // this length test can detect a failed encryption.
                if (fsBytes.Length > 0)
                {
                    FileStream fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
                    fsOut.SetLength(0);
                    fsOut.Write(fsBytes, 0, fsBytes.Length);
                    fsOut.Close();
                    return ConstructReturnXml("0", "");
                }
                else
                {
                    return ConstructReturnXml("1", "Unknown error");
                }
            }
            catch (Exception Ex)
            {
                // Any exception from opening, reading or writing becomes errorCode 1, with the
                // exception message as the return text.
                return ConstructReturnXml("1", Ex.Message);
            }
        }
        public string Decrypt(string fileIn, string fileOut, string password)
        {
            try
            {
                FileStream fs = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
                byte[] fsBytes = new byte[fs.Length];
                fs.Read(fsBytes, 0, Convert.ToInt32(fs.Length));
                fs.Close();

                fsBytes = m_EncryptionUtility.Decrypt(fsBytes, password);

                // A file that decrypts to zero bytes is also reported as an error, because empty
                // output cannot be told apart from failure.
                if (fsBytes.Length > 0)
                {
                    FileStream fsOut = new FileStream(fileOut,
                                                   FileMode.OpenOrCreate, FileAccess.Write);
                    // OpenOrCreate keeps an existing file's contents, so truncating first stops
                    // old bytes from trailing after shorter output.
                    fsOut.SetLength(0);
                    fsOut.Write(fsBytes, 0, fsBytes.Length);
                    fsOut.Close();
                    return ConstructReturnXml("0", "");
                }
                else
                {
                    return ConstructReturnXml("1", "Unknown error");
                }
            }
            catch (Exception Ex)
            {
                return ConstructReturnXml("1", Ex.Message);
            }
        }
        /// <summary>
        /// With utf8 false the system default encoding is used, so Decrypt must be called with the
        /// same flag to get the same text back; failure returns null.
        /// </summary>
        public string Encrypt(string stringToEncrypt, string password, bool utf8 = false)
        {
            byte[] utf8Bytes = (utf8 ? Encoding.UTF8 : Encoding.Default).GetBytes(stringToEncrypt);
            utf8Bytes = m_EncryptionUtility.Encrypt(utf8Bytes, password);
            if (utf8Bytes.Length > 0)
            {
                return Convert.ToBase64String(utf8Bytes);
            }
            else
            {
                return null;
            }
        }
        public string Decrypt(string stringToDecrypt, string password, bool utf8 = false)
        {
            // Invalid Base64 throws FormatException here, and this method does not catch it,
            // unlike the file overloads.
            byte[] utf8Bytes = Convert.FromBase64String(stringToDecrypt);
            utf8Bytes = m_EncryptionUtility.Decrypt(utf8Bytes, password);

            if (utf8Bytes.Length > 0)
            {
                return (utf8 ? Encoding.UTF8 : Encoding.Default).GetString(utf8Bytes);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Failure shows as an empty array, not null, because the CUtility result is returned
        /// unchanged.
        /// </summary>
        public byte[] Encrypt(byte[] byteArrayToEncrypt, string password)
        {
            byteArrayToEncrypt = m_EncryptionUtility.Encrypt(byteArrayToEncrypt, password);
            return byteArrayToEncrypt;
        }
        public byte[] Decrypt(byte[] byteArrayToDecrypt, string password)
        {
            byteArrayToDecrypt = m_EncryptionUtility.Decrypt(byteArrayToDecrypt, password);
            return byteArrayToDecrypt;
        }
        /// <summary>
        /// Built by concatenation, e.g. errorCode "0" with an empty return string gives &lt;result
        /// errorCode='0'&gt;&lt;return&gt;&lt;/return&gt;&lt;/result&gt;.
        /// </summary>
        internal string ConstructReturnXml(string errorCode, string returnString)
        {
            string xmlToReturn = "<result errorCode='" + errorCode +
                            "'><return>" + returnString + "</return></result>";
            return xmlToReturn;
        }
    }
}
