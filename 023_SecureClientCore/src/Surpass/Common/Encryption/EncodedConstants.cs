namespace SecureClientCore
{
    /// <summary>
    /// Names of the arguments StandardEncryption checks (the parameter names of its Encrypt/Decrypt).
    /// </summary>
    internal static class EncodedConstants
    {
        internal const string Text = "aDataToEncrypt";
        internal const string Key = "aKey";
        internal const string Encrypting = "aDataToDecrypt";
    }
}
