/*
 * Supplies a window handle, fixed at construction, as the top window whose children the base
 * detector walks. Subclasses still decide which child shows that the application is running.
 */
namespace SecureClient.Common.RunningApplicationDetector;

using System;

public abstract class RunningApplicationDetectorByClassHandle : BaseRunningApplicationDetector
{
    private readonly int _handle;

    protected RunningApplicationDetectorByClassHandle(int handle)
    {
        if (handle == 0)
            throw new ArgumentException("Detector cannot work with a null handle", nameof(handle));
        _handle = handle;
    }

    protected override int FindWindowHandle()
    {
        return _handle;
    }
}
