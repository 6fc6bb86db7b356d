using SecureClientCore.Utility;

namespace SecureClientCore.HelperClasses
{
    /// <summary>
    /// Builds the details a content handler appends to its error message (written from its caller,
    /// AshxGetContentRequestHandler): which handler failed on which request.
    /// </summary>
    public static class ConstantHelper
    {
        public static string GetHelperInformation(IHelperMethods helperMethods, string handlerName, string token,
            string itemId, string itemVersion, string fileName)
        {
            return string.Format(" [handler: {0}, token: {1}, item: {2}, version: {3}, file: {4}]",
                handlerName, token, itemId, itemVersion, fileName);
        }
    }
}
