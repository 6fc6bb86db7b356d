/*
 * Resolves the full paths of the Word and Excel executables from the registry.
 * GetApplicationDirectory reads the application's App Paths entry under the local machine hive and
 * derives a folder segment from it. It builds an Office InstallRoot key from that segment and asks
 * GetPath to read the key's Path value from the current user hive, trying the 64-bit view before
 * the default view. The public methods append the fixed executable name to the directory found,
 * and a failed lookup ends in a CCoreException with ExternalToolFileMissing.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SecureClientCore.Exceptions;
using SecureClientCore.RegistryAbstraction;

namespace SecureClientCore.DocumentLauncher
{
    public class OfficeLocator : IOfficeLocator
    {
        private const string WordExe = "WINWORD.EXE";
        private const string ExcelExe = "EXCEL.EXE";

        /// <summary>
        /// Every registry read in this class goes through this factory; OfficeLocatorFactory
        /// supplies a RegistryKeyFactory.
        /// </summary>
        private readonly IRegistryKeyFactory _registryKeyFactory;

        public OfficeLocator(IRegistryKeyFactory registryKeyFactory)
        {
            _registryKeyFactory = registryKeyFactory;
        }

        public string GetWordPath()
        {
            return Path.Combine(GetApplicationDirectory("Word"), WordExe);
        }

        public string GetExcelPath()
        {
            return Path.Combine(GetApplicationDirectory("Excel"), ExcelExe);
        }

        private string GetApplicationDirectory(string application)
        {
            var key = string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\{0}.exe", application);
            string officeDepartment;

            // In version 15, Office try to use Name key of the specific Department to find the correct path
            using (var officeBaseKey = _registryKeyFactory.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
            {
                using (var registryKey = officeBaseKey.OpenSubKey(key))
                {
                    if (registryKey == null)
                        throw new CCoreException("Unable to find " + application, EErrorCodes.ExternalToolFileMissing);
                    var clickToRunPath = registryKey.GetValue(null).ToString();
                    // Keeps only the last backslash-separated segment of the App Paths default
                    // value and appends Root\Office15\. A value ending in \Foo yields
                    // Foo\Root\Office15\, while a value ending in a backslash leaves an empty
                    // segment.
                    officeDepartment = clickToRunPath.Split('\\').Last() + @"\Root\Office15\";
                }
            }

            var partKey = string.Format(@"SOFTWARE\Microsoft\Office\{0}\Common\InstallRoot", officeDepartment, application);

            // GetPath returns an empty string when the key is absent, which moves the search on to
            // the next view.
            var officePath = GetPath(partKey, RegistryView.Registry64);
            if (officePath != string.Empty)
                return officePath;

            var officeWpa = GetPath(partKey, RegistryView.Default);
            if (officeWpa != string.Empty)
                return officeWpa;


            throw new CCoreException("Unable to find " + application, EErrorCodes.ExternalToolFileMissing);
        }

        /// <summary>
        /// Finds the path to an office installation.
        /// </summary>
        /// <param name="keyName">The key to the location where it is to be found.</param>
        /// <param name="registryView">Either Registry64 or  RegistryView.Default</param>
        /// <remarks>Doesn't throw exception. Exceptions are thrown once all possibilities are tried.</remarks>
        private string GetPath(string keyName, RegistryView registryView)
        {
            var path = string.Empty;

            using (var officeBaseKey = _registryKeyFactory.OpenBaseKey(RegistryHive.CurrentUser, registryView))
            {
                using (var officeKey = officeBaseKey.OpenSubKey(keyName))
                {
                    if (officeKey != null)
                        path = (string)officeKey.GetValue("Path");
                }
            }

            return path;
        }
    }
}
