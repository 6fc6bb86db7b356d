/*
 * Exposes read-only machine details: Flash version, operating system, and screen resolution both
 * as text and as separate integer width and height.
 */
namespace SecureClientCore.Analytics
{
    public interface IMachineInformation
    {
        string FlashVersion { get; }

        string ScreenResolution { get; }

        string OperatingSystem { get; }

        int ScreenWidth { get; }

        int ScreenHeight { get; }
    }
}
