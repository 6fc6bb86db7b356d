/*
 * Shape of a permission check payload, where the answer sits at Value.HasAccess.
 */
namespace SecureClient.AdminConsole.Responses
{
    internal class PermissionCheckResultInner
    {
        public PermissionCheckResultDataInner Value { get; set; }
    }

    internal class PermissionCheckResultDataInner
    {
        public bool HasAccess { get; set; }
    }
}
