namespace SecureClientCore.Data.Services.Documents
{
    /// <summary>
    /// The message a successful document operation returns to the delivery page.
    /// </summary>
    internal static class DataProcessor
    {
        internal const string EdgeXml = "OK";
    }
}
