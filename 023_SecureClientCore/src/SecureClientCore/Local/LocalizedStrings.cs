namespace SecureClientCore.Local
{
    /// <summary>
    /// The local exam's texts, looked up by their numeric key. The texts are hidden: as with qb.fiw, the key's
    /// own text is returned.
    /// </summary>
    internal static class LocalizedStrings
    {
        public static string TranslateString(string key)
        {
            return key;
        }
    }

    /// <summary>
    /// Codes logged by the score boundaries.
    /// </summary>
    internal enum CCodes
    {
        SCBCCS001 = 1
    }
}
