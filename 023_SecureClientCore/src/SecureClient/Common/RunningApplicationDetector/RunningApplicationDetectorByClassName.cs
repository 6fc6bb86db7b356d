/*
 * Finds the top-level window from the class name a subclass supplies, searching from the desktop
 * with no preceding sibling.
 */
namespace SecureClient.Common.RunningApplicationDetector;

public abstract class RunningApplicationDetectorByClassName : BaseRunningApplicationDetector
{
    protected abstract string AppClassName { get; }

    protected override int FindWindowHandle()
    {
        return FindWindowEx(0, 0, AppClassName, 0);
    }
}
