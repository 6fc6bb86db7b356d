namespace SecureClientCore.Data
{
    /// <summary>
    /// The error ids the document queries log under.
    /// </summary>
    internal enum CoreErrorCodes
    {
        SVR_NON_SPECIFIC_ERROR = 1,
        SVR_THIS_SECTION_IS_UNAVAILABLE = 2,
        SVR_NOT_AUTHORIZED = 3
    }
}
