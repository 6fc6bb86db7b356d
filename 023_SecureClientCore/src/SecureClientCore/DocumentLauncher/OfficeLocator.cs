/*
 * Finds the install folder of an office app through the registry and returns that folder joined
 * with the app's executable name. GetPathRegistry first reads the default value of the app's key
 * under the current user's 32-bit view. It keeps the last backslash-separated segment of that
 * value plus ".0" as a version. It then looks up that version's InstallRoot "Path" under the local
 * machine, trying the 64-bit view before the 32-bit one. Missing data at either stage raises
 * CCoreException with RegistryError, and all registry access goes through the injected factory.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SecureClientCore.RegistryAbstraction;

namespace SecureClientCore.DocumentLauncher
{
    public class OfficeLocator : IOfficeLocator
    {
        private const string WordExe = "WINWORD.EXE";
        private const string ExcelExe = "EXCEL.EXE";

        private readonly IRegistryKeyFactory _registryKeyFactory;

        public OfficeLocator(IRegistryKeyFactory registryKeyFactory)
        {
            _registryKeyFactory = registryKeyFactory;
        }

        /// <summary>
        /// Exceptions from GetPathRegistry propagate unchanged, so no path is built when the
        /// registry lookup fails.
        /// </summary>
        public string GetWordPath() =>
            Path.Combine(GetPathRegistry("Word"), WordExe);

        public string GetExcelPath() =>
            Path.Combine(GetPathRegistry("Excel"), ExcelExe);

        private string GetPathRegistry(string app)
        {
            // Only the app name differs between the two public lookups; the same two-stage search
            // serves "Word" and "Excel".
            var excelKeyPath = $@"Software\Microsoft\Office\{app}";
            string officeVersion;

            using (var officeKey = _registryKeyFactory.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
            using (var excelKey = officeKey.OpenSubKey(excelKeyPath))
            {
                // GetValue(null) reads the key's default value; a missing subkey gives a null key,
                // and the null-conditional turns that into a null value so both cases reach the
                // same exception.
                var versionValue = excelKey?.GetValue(null);

                if (versionValue == null)
                {
                    throw new CCoreException(@"Windows registry error: cannot find path " + app, EErrorCodes.RegistryError);
                }

                // Example: a default value of @"a\b\16" splits into "a", "b" and "16", so the
                // version becomes "16.0"; a value with no backslash is used whole.
                officeVersion = versionValue
                                        .ToString()
                                        .Split('\\')
                                        .Last() + ".0";
            }

            var pathRegPath = $@"Software\Microsoft\Office\{officeVersion}\{app}\InstallRoot";

            var x64Data = GetPathRegistryValue(pathRegPath, RegistryView.Registry64);

            // An empty string is the not-found result of GetPathRegistryValue, and the 64-bit view
            // is checked first, so its folder wins when both views have one.
            if (x64Data != string.Empty)
            {
                return x64Data;
            }

            var x86Data = GetPathRegistryValue(pathRegPath, RegistryView.Registry32);

            if (x86Data != string.Empty)
            {
                return x86Data;
            }

            throw new CCoreException(@"Windows registry error: cannot find path " + app, EErrorCodes.RegistryError);
        }

        private string GetPathRegistryValue(string appPath, RegistryView view)
        {
            string data = string.Empty;

            using (var localMachine = _registryKeyFactory.OpenBaseKey(RegistryHive.LocalMachine, view))
            using (var pathKey = localMachine.OpenSubKey(appPath))
            {
                if (pathKey != null)
                {
                    // A missing key and a missing "Path" value both leave the result as an empty
                    // string.
                    data = (string)pathKey.GetValue("Path") ?? string.Empty;
                }
            }

            return data;
        }
    }
}
