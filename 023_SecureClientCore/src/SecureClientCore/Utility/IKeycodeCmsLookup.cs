/*
 * Resolves service URLs for a keycode, can set the delivery root, and reports deferral state and
 * client name.
 */
namespace SecureClientCore.Utility
{
    public interface IKeycodeCmsLookup
    {
        string GetSecureAssessUrl(string keycode);
        string GetDeliveryServiceUrl(string keycode);
        string GetDeliveryServiceURLForAssessment(string keycode);
        void SetDeliveryRootConstant(string deliveryUrl);
        string DeferredVersion { get; }
        bool IsDeferred { get; }
        string ClientName { get; }
    }
}
