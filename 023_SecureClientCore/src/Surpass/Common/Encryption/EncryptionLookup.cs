using System;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace Surpass.Common.Encryption
{
    /// <summary>
    /// Provides 8 bit binary string representations of character codes,
    /// with fast lookups in both directions.
    /// </summary>
    public static class EncryptionLookup
    {

        private static Dictionary<int, string> _lookUp;
        private static Dictionary<byte[], string> _lookUpBytes;
        private static Dictionary<string, byte[]> _lookUpInverse;
        private static bool _initialised = false;

        /// <summary>
        /// Returns 8 bit binary string for a character code
        /// </summary>
        public static string GetBinStringForChar(int charCodes)
        {
            if (!_initialised)
            {
                Initialise();
            }

            return _lookUp[charCodes];
        }

        public static byte[] GetCharCodeForBin(string binString)
        {
            if (!_initialised)
            {
                Initialise();
            }

            return _lookUpInverse[binString];
        }

        public static bool CheckCharCodeExists(string binString)
        {
            if (!_initialised)
            {
                Initialise();
            }

            return _lookUpInverse.ContainsKey(binString);
        }

        public static void Initialise()
        {
            if (_initialised) { return; }
            _initialised = true;
            int charCode;
            _lookUp = new Dictionary<int, string>();
            for (charCode = 0; charCode < 108; charCode++)
            {
                _lookUp[charCode] = MapBinNumber(charCode);
            }

            _lookUpBytes = new Dictionary<byte[], string>();
            _lookUpInverse = new Dictionary<string, byte[]>();

            foreach (var kvp in _lookUp)
            {
                _lookUpBytes[MapBytes(kvp.Key)] = kvp.Value;
            }

            foreach (var kvp in _lookUpBytes)
            {
                _lookUpInverse[kvp.Value] = kvp.Key;
            }
        }


        private static string MapBinNumber(int charCode)
        {
            int binVal;
            string binString = string.Empty;
            for (binVal = 8 - 1; binVal >= 0; binVal--)
            {
                int componentBin = (int)Math.Pow(2, binVal);
                if (charCode >= componentBin)
                {
                    binString += "1";
                    charCode -= componentBin;
                }
                else
                {
                    binString += "0";
                }
            }
            return binString;
        }

        private static byte[] MapBytes(int charCode)
        {
            var charCodes = new byte[1];
            charCodes[0] = (byte)charCode;
            return charCodes;
        }
    }
}
