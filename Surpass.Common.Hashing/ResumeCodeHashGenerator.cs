/*
 * Derives a short resume code from a PIN and a scheduled date: the date, formatted to the second
 * in invariant culture, is prefixed to the PIN, its UTF-8 bytes hashed with SHA-512, and six
 * lowercase hex digits kept.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Surpass.Common.Hashing
{
    public class ResumeCodeHashGenerator : IResumeCodeHashGenerator
    {
        private const string DateFormat = "yyyyMMddHHmmss";

        private readonly string HashAlgorithm = BCrypt.Net.HashType.SHA512.ToString();
        private const int ResumeCodeLength = 6;
        private readonly Encoding _encoding = Encoding.UTF8;

        public string GenerateHash(string pin, DateTime scheduledDate)
        {
            if (pin == null) throw new NullReferenceException(nameof(pin));

            var toHash = $"{scheduledDate.ToString(DateFormat, DateTimeFormatInfo.InvariantInfo)}{pin}";

            var sb = new StringBuilder();
            using (var algorithm = System.Security.Cryptography.HashAlgorithm.Create(HashAlgorithm))
                foreach (var b in algorithm.ComputeHash(_encoding.GetBytes(toHash)))
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0:x2}", b);

            // Each byte becomes two hex digits, so the six digits are the first three hash bytes
            // and codes take at most 16^6 values.
            return sb.ToString().Substring(0, ResumeCodeLength);
        }
    }
}
