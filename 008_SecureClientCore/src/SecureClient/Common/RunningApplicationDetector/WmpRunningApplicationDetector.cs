/*
 * Recognises a media player window under a fixed root handle by class names. Each child the
 * callback visits is checked against a small table of known child class names. The first match
 * stops the enumeration and reports that child's handle.
 */
using System.Collections.Generic;

namespace SecureClient.Common.RunningApplicationDetector
{
    public class WmpRunningApplicationDetector : RunningApplicationDetectorByClassHandle
    {
        private static readonly List<string> WellKnownChildClasses =  new List<string>
        {
            "ATL:WMPlayerApplication"
        };

        private static readonly Dictionary<string, string> WellKnownClassesInheritance = new Dictionary<string, string>
        {
            { "ATL:WMPlayerApplication", "RenderWindow" }
        };

        public WmpRunningApplicationDetector(int handle)
            : base(handle)
        {
        }

        protected override bool EnumChildProc(int hwndChild, ref int lParam)
        {
            var childClassName = GetClassName(hwndChild);
            // The root's class is read again on every child visit. Any root whose class is not a
            // key in the map makes every child be skipped.
            var parentClassName = GetClassName(FindWindowHandle());
            if (!WellKnownClassesInheritance.TryGetValue(parentClassName, out var childClassInternalName))
            {
                return true;
            }

            // For example, a root "ATL:WMPlayerApplication" with a child "RenderWindow" matches
            // the mapped name. The child's handle is stored and false is returned, which stops
            // EnumChildWindows.
            if (WellKnownChildClasses.IndexOf(childClassName) < 0
                && string.Compare(childClassInternalName, childClassName, System.StringComparison.InvariantCulture) != 0) return true;
            lParam = hwndChild;
            return false;
        }
    }
}
