/*
 * Exposes the machine's power status through the IPowerStatus abstraction.
 */
namespace SecureClientCore.SystemEventLogging
{
    public interface ISystemInformation
    {
        IPowerStatus PowerStatus { get; }
    }
}
