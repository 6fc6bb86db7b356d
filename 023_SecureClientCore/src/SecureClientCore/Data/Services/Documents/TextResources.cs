namespace SecureClientCore.Data.Services.Documents
{
    /// <summary>
    /// Messages the documents service returns to the delivery page.
    /// </summary>
    internal static class TextResources
    {
        internal const string DocumentsService_UploadDocument_DocumentUploadIsNotSupportedRuleDescriptionMessageError =
            "Uploading a document is not supported for this item.";
    }
}
