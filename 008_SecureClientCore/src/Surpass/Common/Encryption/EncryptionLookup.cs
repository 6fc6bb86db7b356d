using System;
using System.Collections.Generic;

namespace Surpass.Common.Encryption
{
    /// <summary>
    /// These are lazily built tables mapping each byte value 0–255 to its 8-character binary string
    /// and back.
    /// </summary>
    public static class EncryptionLookup
    {
        #region Fields
        private static Dictionary<int, string> _lookUp;
        private static Dictionary<byte[], string> _lookUpBytes;
        private static Dictionary<string, byte[]> _lookUpInverse;
        private static bool _initialised = false;
        #endregion Fields

        #region Methods
        /// <summary>
        /// Will Get the binary string representation of the encoded character which was encoded as int.
        /// </summary>
        public static string GetBinStringForChar(int charCodes)
        {
            if (!_initialised)
            {
                Initialise();
            }

            // Codes outside 0–255 throw KeyNotFoundException.
            return _lookUp[charCodes];
        }

        /// <summary>
        /// Will get the character code for the given binary string representation
        /// </summary>
        public static byte[] GetCharCodeForBin(string binString)
        {
            if (!_initialised)
            {
                Initialise();
            }

            // Unknown strings throw KeyNotFoundException, so check with CheckCharCodeExists first.
            // The table's own one-element array is returned, so changing it changes later results.
            return _lookUpInverse[binString];
        }

        /// <summary>
        /// True if the given binary string representation has a corresponding character code.
        /// </summary>
        public static bool CheckCharCodeExists(string binString)
        {
            if (!_initialised)
            {
                Initialise();
            }

            return _lookUpInverse.ContainsKey(binString);
        }

        /// <summary>
        /// Build the look up tables if not already initialised
        /// </summary>
        public static void Initialise()
        {
            if (_initialised)
                return;

            _initialised = true;

            _lookUp = new Dictionary<int, string>();
            for (int i = 0; i <= Byte.MaxValue; i++)
            {
                // For example, 5 maps to "00000101".
                _lookUp[i] = GetBinString(i);
            }

            // byte[] keys compare by reference, so this table is only usable by iterating it, as
            // done below.
            _lookUpBytes = new Dictionary<byte[], string>();
            _lookUpInverse = new Dictionary<string, byte[]>();
            foreach (var item in _lookUp)
            {
                _lookUpBytes[GetBtyesForInt(item.Key)] = item.Value;
            }

            foreach (var item in _lookUpBytes)
            {
                _lookUpInverse[item.Value] = item.Key;
            }
        }

        /// <summary>
        /// Will Get the binary string representation of the encoded character which was encoded as int.
        /// </summary>
        private static string GetBinString(int a)
        {
            // The result is most significant bit first and always 8 characters long: 200 =
            // 128+64+8 gives "11001000".
            int i = 7;

            string output = string.Empty;

            while (i >= 0)
            {
                int d = (int)Math.Pow(2, i);

                if (a >= d)
                {
                    output += "1";
                    a -= d;
                }
                else
                {
                    output += "0";
                }

                i -= 1;
            }

            return output;
        }

        /// <summary>
        /// Converts the given int to an array of bytes.
        /// </summary>
        private static Byte[] GetBtyesForInt(int a)
        {
            Byte[] charCodeBytes = new Byte[1];
            // Only 0–255 are passed, so the cast loses nothing.
            charCodeBytes[0] = (byte)a;
            return charCodeBytes;
        }
        #endregion Methods
    }
}
