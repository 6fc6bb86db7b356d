/*
 * Maps integer codes 0 to 107 to eight-character strings of '0' and '1', most significant bit
 * first, and maps those strings back to one-byte arrays holding the same code. The tables are
 * filled once by Initialise, either called directly or run lazily by whichever getter is used
 * first. Codes go into _lookUp, then into _lookUpBytes keyed by fresh byte arrays, and that table
 * is swapped to form _lookUpInverse. The public string fields are set independently of these
 * tables.
 */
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

        // The character codes and substitutes of StandardEncryption's lookup; their texts stay hidden.
        public static readonly string cc048 = System.Convert.ToString(48);
        public static readonly string cc049 = System.Convert.ToString(49);
        public static readonly string cc050 = System.Convert.ToString(50);
        public static readonly string cc051 = System.Convert.ToString(51);
        public static readonly string cc052 = System.Convert.ToString(52);
        public static readonly string cc053 = System.Convert.ToString(53);
        public static readonly string cc054 = System.Convert.ToString(54);
        public static readonly string cc055 = System.Convert.ToString(55);
        public static readonly string cc056 = System.Convert.ToString(56);
        public static readonly string cc057 = System.Convert.ToString(57);
        public static readonly string cc097 = System.Convert.ToString(97);
        public static readonly string cc098 = System.Convert.ToString(98);
        public static readonly string cc099 = System.Convert.ToString(99);
        public static readonly string cc100 = System.Convert.ToString(100);
        public static readonly string cc101 = System.Convert.ToString(101);
        public static readonly string cc102 = System.Convert.ToString(102);
        public static readonly string cc103 = System.Convert.ToString(103);
        public static readonly string cc104 = System.Convert.ToString(104);
        public static readonly string cc105 = System.Convert.ToString(105);
        public static readonly string cc106 = System.Convert.ToString(106);
        public static readonly string cc107 = System.Convert.ToString(107);
        public static readonly string cc108 = System.Convert.ToString(108);
        public static readonly string cc109 = System.Convert.ToString(109);
        public static readonly string cc110 = System.Convert.ToString(110);
        public static readonly string cc111 = System.Convert.ToString(111);
        public static readonly string cc112 = System.Convert.ToString(112);
        public static readonly string cc113 = System.Convert.ToString(113);
        public static readonly string cc114 = System.Convert.ToString(114);
        public static readonly string cc115 = System.Convert.ToString(115);
        public static readonly string cc116 = System.Convert.ToString(116);
        public static readonly string cc117 = System.Convert.ToString(117);
        public static readonly string cc118 = System.Convert.ToString(118);
        public static readonly string pw000 = System.Convert.ToString(0);
        public static readonly string pw003 = System.Convert.ToString(3);
        public static readonly string pw008 = System.Convert.ToString(8);
        public static readonly string pw011 = System.Convert.ToString(11);
        public static readonly string pw016 = System.Convert.ToString(16);
        public static readonly string pw017 = System.Convert.ToString(17);
        public static readonly string pw019 = System.Convert.ToString(19);
        public static readonly string pw020 = System.Convert.ToString(20);
        public static readonly string pw022 = System.Convert.ToString(22);
        public static readonly string pw024 = System.Convert.ToString(24);
        public static readonly string pw026 = System.Convert.ToString(26);
        public static readonly string pw028 = System.Convert.ToString(28);
        public static readonly string pw030 = System.Convert.ToString(30);
        public static readonly string pw031 = System.Convert.ToString(31);
        public static readonly string pw033 = System.Convert.ToString(33);
        public static readonly string pw035 = System.Convert.ToString(35);
        public static readonly string pw037 = System.Convert.ToString(37);
        public static readonly string pw039 = System.Convert.ToString(39);
        public static readonly string pw044 = System.Convert.ToString(44);
        public static readonly string pw045 = System.Convert.ToString(45);
        public static readonly string pw048 = System.Convert.ToString(48);
        public static readonly string pw051 = System.Convert.ToString(51);
        public static readonly string pw053 = System.Convert.ToString(53);
        public static readonly string pw058 = System.Convert.ToString(58);
        public static readonly string pw059 = System.Convert.ToString(59);
        public static readonly string pw064 = System.Convert.ToString(64);
        public static readonly string pw065 = System.Convert.ToString(65);
        public static readonly string pw066 = System.Convert.ToString(66);
        public static readonly string pw067 = System.Convert.ToString(67);
        public static readonly string pw069 = System.Convert.ToString(69);
        public static readonly string pw070 = System.Convert.ToString(70);

        /// <summary>
        /// Code-to-bit-string table, holding keys 0 to 107 once Initialise has run.
        /// </summary>
        private static Dictionary<int, string> _lookUp;
        /// <summary>
        /// Keys are new one-byte arrays made per code, and Dictionary compares arrays by reference.
        /// This table only serves as the staging step from which _lookUpInverse is filled.
        /// </summary>
        private static Dictionary<byte[], string> _lookUpBytes;
        /// <summary>
        /// Bit-string-to-byte-array table, the reverse of _lookUpBytes.
        /// </summary>
        private static Dictionary<string, byte[]> _lookUpInverse;
        /// <summary>
        /// Checked by every getter so the tables are built before the first lookup.
        /// </summary>
        private static bool _initialised = false;

        /// <summary>
        /// Returns 8 bit binary string for a character code
        /// </summary>
        public static string GetBinStringForChar(int charCodes)
        {
            // Codes outside 0 to 107 are not in the table, so the indexer throws
            // KeyNotFoundException. For example, 5 returns "00000101".
            if (!_initialised)
            {
                Initialise();
            }

            return _lookUp[charCodes];
        }

        /// <summary>
        /// The string must be exactly eight digits with leading zeros: "00000101" returns an array
        /// holding 5, while "101" throws KeyNotFoundException. The returned array is the instance
        /// stored in the table, so writing into it changes what later calls return.
        /// </summary>
        public static byte[] GetCharCodeForBin(string binString)
        {
            if (!_initialised)
            {
                Initialise();
            }

            return _lookUpInverse[binString];
        }

        /// <summary>
        /// Lets callers test a string before GetCharCodeForBin, which throws on a missing key.
        /// Unpadded strings such as "101" report false.
        /// </summary>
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
            // The early return makes repeated calls harmless and keeps the tables from being
            // rebuilt.
            if (_initialised) { return; }
            _initialised = true;
            int charCode;
            _lookUp = new Dictionary<int, string>();
            // Every code from 0 to 107 is below 256, so each fits in eight bits and in a single
            // byte.
            for (charCode = 0; charCode < 108; charCode++)
            {
                _lookUp[charCode] = MapBinNumber(charCode);
            }

            _lookUpBytes = new Dictionary<byte[], string>();
            _lookUpInverse = new Dictionary<string, byte[]>();

            // Each code gets its own new one-byte array, so none of the 108 keys collide.
            foreach (var kvp in _lookUp)
            {
                _lookUpBytes[MapBytes(kvp.Key)] = kvp.Value;
            }

            // Every bit string is distinct, so swapping keys and values loses no entry and the
            // inverse also holds 108 pairs.
            foreach (var kvp in _lookUpBytes)
            {
                _lookUpInverse[kvp.Value] = kvp.Key;
            }
        }


        private static string MapBinNumber(int charCode)
        {
            int binVal;
            string binString = string.Empty;
            // The loop walks bit positions from 7 down to 0. Tracing 5: 128, 64, 32, 16 and 8 each
            // give "0"; 4 fits, giving "1" and leaving 1; 2 gives "0"; 1 fits, giving "1". The
            // result is "00000101".
            for (binVal = 8 - 1; binVal >= 0; binVal--)
            {
                int componentBin = (int)Math.Pow(2, binVal);
                // Subtracting each place value that fits is a greedy binary expansion; for inputs
                // under 256 the remainder reaches zero by the last bit.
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
            // The cast keeps the value unchanged for the 0 to 107 range used by Initialise.
            charCodes[0] = (byte)charCode;
            return charCodes;
        }
    }
}
