namespace SecureClientCore.Sync.OfflineMarking
{
    /// <summary>
    /// Convenience class for Evsanor One at a Time Hash- http://en.wikipedia.org/wiki/Hash_table#Hashing_algorithms 
    /// </summary>
    internal static class EvsanorOneAtATimeHash
    {

        /// <summary>
        /// Evsanors the one at a time hash.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static uint EvsanorOneAtATimeHashValue(string value)
        {
            if (value == null)
            {
                return 0;
            }

            uint hash = 0;
            for (int i = 0; i < value.Length; i++)
            {
                // The multiply wraps modulo 2^32 in an unchecked context. "A" gives (65 ^ 0) * 397
                // = 25805. Empty input gives 0, the same as null.
                hash = (value[i] ^ hash) * 397;
            }

            return hash;
        }
    }
}
