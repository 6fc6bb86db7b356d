/*
 * Reports whether an application is still running by walking the children of a window handle given
 * at construction. A child counts as the indicator if its class name is in a fixed list. It also
 * counts if the parent window's class maps to a class name that matches the child's class,
 * ignoring case. When an indicator is found, its handle is stored and the walk stops.
 */
namespace SecureClient.Common.RunningApplicationDetector;

using System;
using System.Collections.Generic;

//find an instance of Windows Media Player, from: https://support.microsoft.com/en-us/kb/177867

//Go meta: a custom class must be created to test wether WMP has been closed 
public class WmpRunningApplicationDetector : RunningApplicationDetectorByClassHandle
{
    private static readonly List<string> WellKnownChildClasses = new List<string> { "WindowsForms10.Window.8.app.0.34f5582_r6_ad1" };
    /// <summary>
    /// Maps a parent window class to the child class expected under it; this is checked only for
    /// children not in the list above.
    /// </summary>
    private static readonly Dictionary<string, string> WellKnownClassesInheritance = new Dictionary<string, string> {{ "Internet Explorer_Server", "Shell DocObject View" }};
    
    public WmpRunningApplicationDetector(int handle) : base(handle)
    {
    }

    protected override bool EnumChildProc(int hwndChild, ref int lParam)
    {
        var parentClasses = GetClassName(FindWindowHandle());
        var childClasses = GetClassName(hwndChild);
        if (WellKnownChildClasses.IndexOf(childClasses) < 0)
        {
            string subClass;
            // Example: a parent of class Internet Explorer_Server with a child of class "shell
            // docobject view" matches despite the case difference, so that child is taken; any
            // other pairing returns true and the walk continues.
            if (!WellKnownClassesInheritance.TryGetValue(parentClasses, out subClass) ||
                string.Compare(subClass, childClasses, StringComparison.OrdinalIgnoreCase) != 0)
                return true;
        }

        // IsAppRunning reads this value back through its flag; returning false stops
        // EnumChildWindows.
        lParam = hwndChild;
        return false;
    }
}
