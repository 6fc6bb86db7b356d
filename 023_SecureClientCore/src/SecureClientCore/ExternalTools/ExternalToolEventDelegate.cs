/*
 * Signature for tool events: tool id, string data and callback handler type.
 */
namespace SecureClientCore.ExternalTools
{
    public delegate void ExternalToolEventDelegate(string id, string data, ECallBackHandlerType eventType);
}
