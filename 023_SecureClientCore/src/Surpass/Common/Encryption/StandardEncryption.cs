/*
 * Turns a password string into an encoded text form and back, or passes it through unchanged when
 * encryption is switched off at construction. Encrypting takes the string's UTF-16 bytes and maps
 * each byte through EncryptionLookup to a run of characters. It then cuts the joined runs into
 * ten-character chunks, swaps each chunk for a symbol from _charLookup, and wraps the result in
 * fixed leading and trailing text. Decrypting goes the other way through _charLookupInverse and
 * EncryptionLookup, using a trailing padding digit to drop filler characters. The lookup tables
 * are filled once in the constructor and only read after that, and two private overloads wrap
 * Rijndael CBC encryption of a string with a supplied key.
 */
namespace Surpass.Common.Encryption
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Class is responsible for encrypting/ decrypting users passwords
    /// </summary>
    public class StandardEncryption
    {
        /// <summary>
        /// Chosen once in the constructor; when false the lookup tables stay null and both public
        /// methods return their input as is.
        /// </summary>
        private bool _useEncryption;
        /// <summary>
        /// Keyed by the ten-character chunks that StripCachedText cuts, valued by the symbol
        /// written in each chunk's place.
        /// </summary>
        private Dictionary<string, string> _charLookup;
        /// <summary>
        /// Reverse of _charLookup, used by FindBinaryAndSetting to turn each symbol back into its
        /// chunk.
        /// </summary>
        private Dictionary<string, string> _charLookupInverse;

        /// <summary>
        /// Constructor of the class StandardEncryption
        /// </summary>
        /// <param name="useEncryption">Use encryption</param>
        public StandardEncryption(bool useEncryption)
        {
            this._useEncryption = useEncryption;
            if (this._useEncryption)
            {
                // The tables are built only here, so DoEncrypt and DoDecrypt must not run on an
                // instance created with false.
                this.SetupPassword();
            }
        }

        /// <summary>
        /// Get the encryption status
        /// </summary>
        /// <returns>Returns the encrypted status</returns>
        public bool GetEncrypted()
        {
            return this._useEncryption;
        }

        /// <summary>
        /// This method is used to parse and encrypt the password
        /// </summary>
        /// <param name="aString">String to encrypt</param>
        /// <returns>returns encrypted results</returns>
        public string Encrypt(string aString)
        {
            string encryptedData = aString;

            // When encryption is off a null input passes straight through; when it is on,
            // Encoding.Unicode.GetBytes throws ArgumentNullException for null.
            if (this._useEncryption)
            {
                encryptedData = this.DoEncrypt(aString);
            }

            return encryptedData;
        }

        /// <summary>
        /// This method is used to parse and decrypt the password
        /// </summary>
        /// <param name="aString">String to decrypt</param>
        /// <returns>Decrypted string</returns>
        public string Decrypt(string aString)
        {
            System.DateTime before = DateTime.Now;
            string decryptedData = aString;

            if (this._useEncryption)
            {
                decryptedData = this.DoDecrypt(decryptedData);
            }

            System.DateTime.Compare(DateTime.Now, before);

            return decryptedData;
        }

        /// <summary>
        /// Setup the char lookups tables
        /// </summary>
        private void SetupPassword()
        {
            this._charLookup = new Dictionary<string, string>
                        {
                            { EncryptionLookup.cc048, EncryptionLookup.pw058 },
                            { EncryptionLookup.cc049, EncryptionLookup.pw017 },
                            { EncryptionLookup.cc050, EncryptionLookup.pw067 },
                            { EncryptionLookup.cc051, EncryptionLookup.pw011 },
                            { EncryptionLookup.cc052, EncryptionLookup.pw031 },
                            { EncryptionLookup.cc053, EncryptionLookup.pw033 },
                            { EncryptionLookup.cc054, EncryptionLookup.pw053 },
                            { EncryptionLookup.cc055, EncryptionLookup.pw069 },
                            { EncryptionLookup.cc056, EncryptionLookup.pw051 },
                            { EncryptionLookup.cc057, EncryptionLookup.pw039 },
                            { EncryptionLookup.cc097, EncryptionLookup.pw066 },
                            { EncryptionLookup.cc098, EncryptionLookup.pw020 },
                            { EncryptionLookup.cc099, EncryptionLookup.pw019 },
                            { EncryptionLookup.cc100, EncryptionLookup.pw030 },
                            { EncryptionLookup.cc101, EncryptionLookup.pw044 },
                            { EncryptionLookup.cc102, EncryptionLookup.pw003 },
                            { EncryptionLookup.cc103, EncryptionLookup.pw000 },
                            { EncryptionLookup.cc104, EncryptionLookup.pw045 },
                            { EncryptionLookup.cc105, EncryptionLookup.pw035 },
                            { EncryptionLookup.cc106, EncryptionLookup.pw024 },
                            { EncryptionLookup.cc107, EncryptionLookup.pw016 },
                            { EncryptionLookup.cc108, EncryptionLookup.pw008 },
                            { EncryptionLookup.cc109, EncryptionLookup.pw048 },
                            { EncryptionLookup.cc110, EncryptionLookup.pw022 },
                            { EncryptionLookup.cc111, EncryptionLookup.pw028 },
                            { EncryptionLookup.cc112, EncryptionLookup.pw064 },
                            { EncryptionLookup.cc113, EncryptionLookup.pw070 },
                            { EncryptionLookup.cc114, EncryptionLookup.pw037 },
                            { EncryptionLookup.cc115, EncryptionLookup.pw026 },
                            { EncryptionLookup.cc116, EncryptionLookup.pw065 },
                            { EncryptionLookup.cc117, EncryptionLookup.pw059 },
                            { EncryptionLookup.cc118, EncryptionLookup.pw024 },
                        };
            // Built with the indexer, so a symbol that appears for more than one chunk keeps the
            // last chunk added instead of throwing.
            this._charLookupInverse = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> kvp in this._charLookup)
            {
                this._charLookupInverse[kvp.Value] = kvp.Key;
            }
        }

        /// <summary>
        /// Manages the process of encrypting the string
        /// </summary>
        /// <param name="newPassword">The new password</param>
        /// <returns>the encrypted password</returns>
        private string DoEncrypt(string newPassword)
        {
            string dataToEncrypt = this.StringToBinaryArray(newPassword);

            // The fixed text wraps the encoded body, whose last character is the padding digit.
            return "FAPx" + dataToEncrypt + "VWx";
        }

        /// <summary>
        /// Sets up the string before encrypting
        /// </summary>
        /// <param name="normalText">string to encrypt</param>
        /// <returns>encrypted string</returns>
        private string StringToBinaryArray(string normalText)
        {
            // Holds characters that do not yet make a full ten-character chunk; StripCachedText
            // trims it to fewer than ten after each byte.
            var cachedNewText = new StringBuilder();
            var newText = new StringBuilder();
            var totalZeros = 0;
            // Encoding.Unicode is UTF-16 little-endian, so each character gives two bytes, low
            // byte first, and StripCachedBinary rebuilds them in that order.
            var unicodeBytes = Encoding.Unicode.GetBytes(normalText);
            for (var i = 0; i < unicodeBytes.Length; i++)
            {
                var ichar = unicodeBytes[i];
                cachedNewText.Append(EncryptionLookup.GetBinStringForChar(ichar));
                newText.Append(this.StripCachedText(ref cachedNewText));
            }

            totalZeros = 0;
            if (cachedNewText.Length > 0)
            {
                // After the loop 1 to 9 characters can remain, so 1 to 9 zeros are added and the
                // count stays a single digit; for example 3 leftover characters get 7 zeros and
                // the output ends in 7.
                while (cachedNewText.Length < 10)
                {
                    cachedNewText.Append("0");
                    totalZeros++;
                }

                newText.Append(this.StripCachedText(ref cachedNewText));
            }

            // When nothing was left over the digit is 0; FindBinaryAndSetting reads exactly one
            // trailing character, so this must stay one digit.
            newText.Append(totalZeros.ToString(System.Globalization.CultureInfo.InvariantCulture));

            return newText.ToString();
        }

        /// <summary>
        /// Remove the cached text
        /// </summary>
        /// <param name="cachedNewText">New text</param>
        /// <returns>Returns the text</returns>
        private string StripCachedText(ref StringBuilder cachedNewText)
        {
            string nextChars = null;
            var newText = new StringBuilder();
            // Consumes whole chunks only, leaving fewer than ten characters for the next byte or
            // for padding; a chunk that is not among the table's keys throws KeyNotFoundException.
            while (cachedNewText.Length >= 10)
            {
                var tempText = cachedNewText.ToString().Substring(0, 10);
                nextChars = this._charLookup[tempText];
                // Remove changes the builder in place, so the caller sees the shortened cache
                // through the ref parameter.
                cachedNewText = cachedNewText.Remove(0, 10);

                newText.Append(nextChars);
            }

            return newText.ToString();
        }

        /// <summary>
        /// This method is used to parse and  decrypt the password
        /// </summary>
        /// <param name="aString">this is used to set the password</param>
        /// <returns>Returns decrypted string</returns>
        private string DoDecrypt(string aString)
        {
            // FindBinaryAndSetting rebuilds the joined character runs and BinaryArrayToString
            // reads them back two byte codes at a time.
            var dataToDecrypt = this.FindBinaryAndSetting(aString);

            return this.BinaryArrayToString(dataToDecrypt);
        }

        /// <summary>
        /// Manages the process of decrypting the string
        /// </summary>
        /// <param name="binaryArray">Binary character array</param>
        /// <returns>the decrypted password</returns>
        private string BinaryArrayToString(StringBuilder binaryArray)
        {
            var bytes = new StringBuilder();

            // Each pass consumes two encoded bytes and yields one character, so the input must
            // hold whole pairs or a Substring call throws ArgumentOutOfRangeException.
            while (binaryArray.Length > 0)
            {
                bytes.Append(this.StripCachedBinary(ref binaryArray));
            }

            return bytes.ToString();
        }

        /// <summary>
        /// Strip the binary byte coded lookup into a Char
        /// </summary>
        /// <param name="cachedBinary">Binary cache</param>
        /// <returns>Returns the stripper binary</returns>
        private string StripCachedBinary(ref StringBuilder cachedBinary)
        {
            var bytes = this.StripCachedBinaryToEncodingLookup(ref cachedBinary);
            var nextBytes = this.StripCachedBinaryToEncodingLookup(ref cachedBinary);
            // Four bytes are decoded but only the first two are set; the zero pair becomes a
            // second null character that index 0 ignores.
            var charBytes = new byte[4];
            // The first decoded byte is the low byte and the second is the high byte, matching the
            // little-endian order used in StringToBinaryArray.
            charBytes[0] = bytes[0];
            charBytes[1] = nextBytes[0];
            return new UnicodeEncoding().GetChars(charBytes)[0].ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Finds binary into clean string ready for decryption
        /// </summary>
        /// <param name="cachedBinary">Cache binary</param>
        /// <returns>stripper coded bytes</returns>
        private byte[] StripCachedBinaryToEncodingLookup(ref StringBuilder cachedBinary)
        {
            var newBytesLength = 1;
            var newBytesString = new StringBuilder();

            // Starts from 45 characters, the shortest code this method tests; with fewer
            // characters left Substring throws ArgumentOutOfRangeException.
            newBytesString.Append(cachedBinary.ToString().Substring(0, 45));
            cachedBinary.Remove(0, 45);

            // Tests prefixes of 45 through 64 characters, growing by one after each failed check,
            // so a shorter matching code is always taken before any longer one.
            while (newBytesLength <= 20)
            {
                if (EncryptionLookup.CheckCharCodeExists(newBytesString.ToString()))
                {
                    return EncryptionLookup.GetCharCodeForBin(newBytesString.ToString());
                }

                newBytesString.Append(cachedBinary.ToString().Substring(0, 1));
                cachedBinary.Remove(0, 1);
                newBytesLength++;
            }

            // No match among those lengths returns null, and StripCachedBinary then throws
            // NullReferenceException on bytes[0].
            return null;
        }

        /// <summary>
        /// Find encrypted bytes into ready to decrypt strings
        /// </summary>
        /// <param name="encryptedString">encrypted string</param>
        /// <returns>Returns encrypted bytes</returns>
        private StringBuilder FindBinaryAndSetting(string encryptedString)
        {
            // The last character is the padding count written by StringToBinaryArray; a non-digit
            // makes int.Parse throw FormatException, and an empty string makes Substring throw.
            var backNumberString = encryptedString.Substring(encryptedString.Length - 1);
            var cutString = encryptedString.Substring(0, encryptedString.Length - 1);
            var backNumber = int.Parse(backNumberString, System.Globalization.CultureInfo.InvariantCulture);

            var to = cutString.Length;

            var cachedBinary = new StringBuilder();

            var i = 0;
            while (i < to)
            {
                // Each remaining character is one symbol mapped back to its chunk; an unknown
                // symbol throws KeyNotFoundException.
                cachedBinary.Append(this._charLookupInverse[cutString.Substring(i, 1)]);
                i++;
            }

            // Drops the padding zeros; for example, a trailing 7 removes the last seven
            // characters, leaving exactly the runs written for the original bytes.
            cachedBinary.Remove(cachedBinary.Length - backNumber, backNumber);
            return cachedBinary;
        }

        /// <summary>
        /// Encrypts the data and stores it into an array.
        /// </summary>
        /// <param name="aDataToEncrypt">A data to encrypt.</param>
        /// <param name="aKey">A key.</param>
        /// <param name="aIV">The aIV.</param>
        /// <returns>
        /// An encrypted array.
        /// </returns>
        private byte[] Encrypt(string aDataToEncrypt, byte[] aKey, byte[] aIV)
        {
            // Empty input is rejected as well as null, both with ArgumentNullException.
            if (aDataToEncrypt == null || aDataToEncrypt.Length <= 0)
            {
                throw new ArgumentNullException(SecureClientCore.EncodedConstants.Text);
            }

            if (aKey == null || aKey.Length <= 0)
            {
                throw new ArgumentNullException(SecureClientCore.EncodedConstants.Key);
            }

            if (aIV == null || aIV.Length <= 0)
            {
                throw new ArgumentNullException(SecureClientCore.EncodedConstants.Key);
            }

            // Declare the RijndaelManaged object used to encrypt the data.
#pragma warning disable CA5401 // Do not use CreateEncryptor with non-default IV
            RijndaelManaged rijenAlg = null;
            try
            {
                rijenAlg = new RijndaelManaged();
                // KeySize is set before Key; assigning a key whose length is not a valid Rijndael
                // size throws CryptographicException.
                rijenAlg.KeySize = 256;
                rijenAlg.Key = aKey;
                rijenAlg.Mode = CipherMode.CBC;
                rijenAlg.Padding = PaddingMode.PKCS7;

                var encryptor = rijenAlg.CreateEncryptor(rijenAlg.Key, rijenAlg.IV);

                var msEncrypt = new MemoryStream();
                // The writer and CryptoStream are disposed before ToArray so that the final
                // PKCS7-padded block is flushed into msEncrypt.
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                using (var swEncrypt = new StreamWriter(csEncrypt))
                {
                    swEncrypt.Write(aDataToEncrypt);
                }

                return msEncrypt.ToArray();
            }
            finally
            {
                if (rijenAlg != null)
                {
                    // Clear releases the algorithm object's resources even when encryption throws.
                    rijenAlg.Clear();
                }
            }
#pragma warning restore CA5401 // Do not use CreateEncryptor with non-default IV
        }

        /// <summary>
        /// Decrypts from array to string.
        /// </summary>
        /// <param name="aDataToDecrypt">A data to decrypt.</param>
        /// <param name="aKey">A key.</param>
        /// <param name="aIV">The aIV.</param>
        /// <returns> A decrypted string.</returns>
        private string Decrypt(byte[] aDataToDecrypt, byte[] aKey, byte[] aIV)
        {
            // Same argument checks as the encrypting overload, with empty arrays rejected like
            // null.
            if (aDataToDecrypt == null || aDataToDecrypt.Length <= 0)
            {
                throw new ArgumentNullException(SecureClientCore.EncodedConstants.Encrypting);
            }

            if (aKey == null || aKey.Length <= 0)
            {
                throw new ArgumentNullException(SecureClientCore.EncodedConstants.Key);
            }

            if (aIV == null || aIV.Length <= 0)
            {
                throw new ArgumentNullException(SecureClientCore.EncodedConstants.Key);
            }

            // Declare the RijndaelManaged object used to decrypt the data.
#pragma warning disable CA5401 // Do not use CreateEncryptor with non-default IV
            RijndaelManaged rijenAlg = null;
            try
            {
                rijenAlg = new RijndaelManaged();
                rijenAlg.Mode = CipherMode.CBC;
                rijenAlg.Padding = PaddingMode.PKCS7;

                rijenAlg.Key = aKey;
                var decryptor = rijenAlg.CreateDecryptor(rijenAlg.Key, rijenAlg.IV);

                using (var msDecrypt = new MemoryStream(aDataToDecrypt))
                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (var srDecrypt = new StreamReader(csDecrypt))
                {
                    // ReadToEnd removes the PKCS7 padding; a wrong key or corrupt data can make it
                    // throw CryptographicException.
                    return srDecrypt.ReadToEnd();
                }
            }
            finally
            {
                if (rijenAlg != null)
                {
                    // Runs on every exit path, including the return from inside the using blocks.
                    rijenAlg.Clear();
                }
            }
#pragma warning restore CA5401 // Do not use CreateEncryptor with non-default IV
        }

        /// <summary>
        /// Gets the bytes.
        /// </summary>
        /// <param name="aString">A string.</param>
        /// <returns> Bytes.</returns>
        private byte[] GetBytes(string aString)
        {
            // ASCIIEncoding writes one byte per character and turns any character outside 0 to 127
            // into '?' (byte 63).
            ASCIIEncoding encoding = new ASCIIEncoding();
            return encoding.GetBytes(aString);
        }
    }
}
