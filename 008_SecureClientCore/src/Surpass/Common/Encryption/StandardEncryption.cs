namespace Surpass.Common.Encryption
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Reversible text encoding that is switched on or off once, at construction. When off, Encrypt
    /// and Decrypt return their input unchanged and the lookup tables are never built.
    /// </summary>
    public class StandardEncryption
    {
        private bool _useEncryption;

        private Dictionary<string, string> _charLookup;

        private Dictionary<string, string> _charLookupInverse;
        #region Public Methods

        public StandardEncryption(bool useEncryption)
        {
            _useEncryption = useEncryption;

            // The lookup tables are only built here, so the private helpers must only be reached
            // through Encrypt or Decrypt while the flag is true.
            if (_useEncryption)
            {
                this.Initialise();
            }
        }

        public bool GetEncrypted()
        {
            return _useEncryption;
        }

        // Encrypt a string
        public string Encrypt(string aString)
        {
            // If you cannot use encryption, return the string.

            if (_useEncryption)
            {
                aString = this.EncryptString(aString);
            }

            return aString;
        }

        // Decrypt a string
        public string Decrypt(string aString)
        {
            // If encryption is not supported, return the string, or
            // return the decrypted string.
            DateTime startTime = DateTime.Now;
            if (_useEncryption)
            {
                aString = this.DecryptString(aString);
            }
            DateTime.Compare(DateTime.Now, startTime);

            return aString;
        }

        #endregion // Public Methods

        #region Private Methods
        // Creates the char lookup tables.
        private void Initialise()
        {
            _charLookup = new Dictionary<string, string>();

            _charLookup["10110110"] = "55";
            _charLookup["10110111"] = "56";
            _charLookup["10111000"] = "57";
            _charLookup["00100001"] = "33";
            _charLookup["00100011"] = "35";
            _charLookup["00100100"] = "36";
            _charLookup["00100101"] = "37";
            _charLookup["00100110"] = "38";
            _charLookup["00101011"] = "43";
            _charLookup["00110000"] = "48";
            _charLookup["00110001"] = "49";
            _charLookup["00110010"] = "50";
            _charLookup["00110011"] = "51";
            _charLookup["00100000"] = "32";
            _charLookup["01100100"] = "100";
            _charLookup["01100101"] = "101";
            _charLookup["01100110"] = "102";
            _charLookup["01100111"] = "103";
            _charLookup["01101000"] = "104";
            _charLookup["00001010"] = "10";
            _charLookup["00001101"] = "13";
            _charLookup["00100111"] = "39";
            _charLookup["00101000"] = "40";
            _charLookup["00101001"] = "41";
            _charLookup["00101010"] = "42";
            _charLookup["01110101"] = "117";
            _charLookup["01110110"] = "118";
            _charLookup["01110111"] = "119";
            _charLookup["01111000"] = "120";
            _charLookup["01111001"] = "121";
            _charLookup["00110100"] = "52";
            _charLookup["00110101"] = "53";

            // Create the inverse, for when you need to decrypt

            _charLookupInverse = new Dictionary<string, string>();
            // The dictionary indexer overwrites, so if two keys shared a value, only the later key
            // would survive in the inverse. Values must stay unique.
            foreach (KeyValuePair<string, string> p in _charLookup)
            {
                _charLookupInverse[p.Value] = p.Key;
            }
        }

        // Wraps the encoded string in its start and end markers.
        private string EncryptString(string a)
        {
            string encryptedString = this.GetBinaryStringForEncrypt(a);

            return "0" + encryptedString + "1";
        }

        // Return a binary string.
        private string GetBinaryStringForEncrypt(string a)
        {
            StringBuilder sb, initialString;
            int paddingLength;
            // Encoding.Unicode is UTF-16 little-endian, two bytes per char, so "AB" gives 4 bytes.
            // GetNextChar rebuilds each char from two consecutive codes.
            byte[] data = System.Text.Encoding.Unicode.GetBytes(a);

            sb = new StringBuilder();
            initialString = new StringBuilder();

            // Retrieve the binary string for each byte of the string, and convert
            // every complete group of bits into its encrypted equivalent.
            foreach (byte ch in data)
            {
                sb.Append(EncryptionLookup.GetBinStringForChar(ch));
                // Only whole groups of five characters are converted. Up to four leftover
                // characters stay in sb and join the bits of the next byte.
                initialString.Append(ConvertBinaryString(ref sb));
            }

            // If bits are left over, pad them with dummy bits and count how many were added.
            paddingLength = 0;
            // Pads any remainder to one full group. paddingLength is 0 to 4, a single digit, which
            // is why decryption reads only the last character as the count. For example, 3
            // leftover bits get 2 zeros, and "2" is appended.
            if (sb.Length > 0)
            {
                while (sb.Length < 5)
                {
                    sb.Append("0");
                    paddingLength += 1;
                }
            }

            initialString.Append(ConvertBinaryString(ref sb));
            // InvariantCulture keeps the count an ASCII digit whatever the current culture.
            initialString.Append(paddingLength.ToString(System.Globalization.CultureInfo.InvariantCulture));

            return initialString.ToString();
        }


        /// <summary>
        /// Consumed characters are removed from the caller's builder, so the leftover stays visible
        /// to the next call.
        /// </summary>
        private string ConvertBinaryString(ref StringBuilder a)
        {
            // Takes five characters from a at a time, and converts them
            // into the encrypted equivalent
            string x;

            var sb = new StringBuilder();
            while (a.Length >= 5)
            {
                string tempA = a.ToString().Substring(0, 5);
                // A group with no entry in the table throws KeyNotFoundException.
                x = _charLookup[tempA];
                a = a.Remove(0, 5);
                sb.Append(x);
            }

            return sb.ToString();
        }

        private string DecryptString(string a)
        {
            StringBuilder binaryString = this.GetBinaryStringForDecrypt(a);

            return this.DecryptBinaryString(binaryString);
        }

        private string DecryptBinaryString(StringBuilder a)
        {
            // Firstly, convert the internal string to regular chars

            StringBuilder charString = new StringBuilder();
            // Now, look over the string one number at a time.

            while (a.Length > 0)
            {
                charString.Append(GetNextChar(ref a));
            }

            return charString.ToString();
        }

        private string GetNextChar(ref StringBuilder a)
        {
            // Get the next char from the string
            string val;
            byte[] charNumber;
            byte[] charNumber2;

            // The first byte of each of the two codes becomes the low and high byte of one UTF-16
            // char, matching the order Encoding.Unicode produced. If GetNextCharCode returns null,
            // indexing it throws NullReferenceException.
            byte[] charCode = GetNextCharCode(ref a);
            charNumber2 = GetNextCharCode(ref a);

            // Each char is made up of two bytes.
            charNumber = new byte[2];
            charNumber[0] = charCode[0];
            charNumber[1] = charNumber2[0];

            // Now we need the UTF version of charNumber[0..1]

            val = new System.Text.UnicodeEncoding().GetChars(charNumber)[0].ToString(System.Globalization.CultureInfo.InvariantCulture);

            return val;
        }

        // Get the next characters from StringBuilder
        // Return null if there are not enough characters
        private byte[] GetNextCharCode(ref StringBuilder a)
        {
            int numAccessed;
            var sb = new StringBuilder();

            // Requires a to be non-empty. The code grows one character at a time until the lookup
            // recognises it.
            sb.Append(a.ToString().Substring(0, 1));
            a.Remove(0, 1);

            numAccessed = 1;

            while (true)
            {
                if (EncryptionLookup.CheckCharCodeExists(sb.ToString()))
                {
                    return EncryptionLookup.GetCharCodeForBin(sb.ToString());
                }

                sb.Append(a.ToString().Substring(0, 1));
                a.Remove(0, 1);

                numAccessed++;

                // Gives up after five characters without a match.
                if (numAccessed > 5)
                {
                    return null;
                }
            }            
        }

        private StringBuilder GetBinaryStringForDecrypt(string a)
        {
            // The last character of a holds the number of padding bits
            // that were added when the message was encrypted.
            int msgLength;
            string messageLengthString;
            int val3Length;

            // Take the characters minus the ending padding count
            StringBuilder msgAsBinaryString = new StringBuilder();
            int startPos = 0;

            // Split off the padding count and parse it
            messageLengthString = a.Substring(0, a.Length - 1);
            val3Length = messageLengthString.Length;

            // The final character is the padding count written by GetBinaryStringForEncrypt.
            msgLength = int.Parse(a.Substring(a.Length - 1), System.Globalization.CultureInfo.InvariantCulture);

            while (startPos < val3Length)
            {
                msgAsBinaryString.Append(_charLookupInverse[messageLengthString.Substring(startPos, 1)]);
                startPos += 1;
            }

            // Remove the padding bits.
            msgAsBinaryString.Remove(msgAsBinaryString.Length - msgLength, msgLength);

            return msgAsBinaryString;
        }

        #endregion //Private Methods
    }
}
