/*
 * Reads .NET Framework setup data under the local-machine registry: the integer Release value of
 * the v4 Full key, and a Version parsed from the last NDP subkey name. A wrapper forwards both
 * calls unchanged behind an interface.
 */
namespace AlvoNo.Utility {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using WindowsHost;

    public static class DotNetFrameworkHelper {
        public static int? GetDotNetInstalledVersionReleaseKey4Dot5AndAbove() {
            using ( var key = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full" ) ) {
                var releaseKey = key?.GetValue( "Release" );
                // A missing key and a missing Release value both yield null rather than throwing.
                if ( releaseKey == null )
                    return null;
                return Convert.ToInt32( releaseKey, NumberFormatInfo.InvariantInfo );
            }
        }

        public static Version GetDotNetVersionLowerThen4Dot5() {
            using ( var ndp = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Microsoft\NET Framework Setup\NDP" ) ) {
                // Drops the first character of the last subkey name, so "v3.5" becomes "3.5"; a
                // missing NDP key or no subkeys give null.
                string ver = ndp?.GetSubKeyNames().LastOrDefault()?.Remove(0 , 1);
                if ( string.IsNullOrEmpty( ver ) )
                    return null;
                // A name with a dot parses directly, as "3.5" to 3.5, while a bare "4" becomes
                // version 4.0.
                return ver.Contains('.')
                    ? new Version(ver)
                    : new Version(Convert.ToInt32(ver,NumberFormatInfo.InvariantInfo ), 0);
            }
        }
    }

    public class DotNetFrameworkHelperWrapper : IDotNetFrameworkHelper {
        public int? GetDotNetInstalledVersionReleaseKey4Dot5AndAbove() {
            return DotNetFrameworkHelper.GetDotNetInstalledVersionReleaseKey4Dot5AndAbove();
        }

        public Version GetDotNetVersionLowerThen4Dot5() {
            return DotNetFrameworkHelper.GetDotNetVersionLowerThen4Dot5();
        }
    }

    public interface IDotNetFrameworkHelper {
        int? GetDotNetInstalledVersionReleaseKey4Dot5AndAbove();
        Version GetDotNetVersionLowerThen4Dot5();
    }
}
