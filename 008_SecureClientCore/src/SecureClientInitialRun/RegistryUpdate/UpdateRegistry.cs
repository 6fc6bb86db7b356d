// -----------------------------------------------------------------------
// <summary>
// Update registry setting for URL and .pdf 
// </summary>
// -----------------------------------------------------------------------

using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;

namespace SecureClientInitialRun.RegistryUpdate
{
    /// <summary>
    /// Holds the values for one registration at a time. Each Update overwrites them, so one
    /// instance can register several schemes in turn but not at once.
    /// </summary>
    public class UpdateRegistry
    {
        public UpdateRegistry()
        {
        }

        public List<KeyValuePair<string, string>> KeyValues { get; set; }

        /// <summary>
        /// Sub key is having one more label value to add in registry
        /// item1: sub key name; item2: label name is having 0 or @; item3: value for the registry sub key
        /// </summary>
        public List<Tuple<string, string, string>> SubKeyValues { get; set; }

        private string SubKeyPath { get; set; }

        /// <summary>
        /// Get entire application path
        /// </summary>
        /// <returns></returns>
        public static string GetApplicationLocation()
        {
            // Full path of the running executable, written into the icon and command entries.
            return Process.GetCurrentProcess().MainModule.FileName;
        }

        /// <summary>
        /// To update for sat or file
        /// </summary>
        /// <param name="scheme"></param>
        /// <param name="subKeyPath"></param>
        /// <param name="keyValues"></param>
        /// <param name="subKeyValues"></param>
        public void Update(string scheme, string subKeyPath, List<KeyValuePair<string, string>> keyValues,
            List<Tuple<string, string, string>> subKeyValues)
        {
            // Register reads these properties, so they must be assigned before RegisterScheme
            // runs.
            SubKeyPath = subKeyPath;
            KeyValues = keyValues;
            SubKeyValues = subKeyValues;
            RegisterScheme(scheme);
        }

        private static bool IsAdministrator()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent())
                .IsInRole(WindowsBuiltInRole.Administrator);
        }

        private bool IsAssociated(string scheme)
        {
            // HKEY_CLASSES_ROOT merges machine and per-user classes, so a key in either one counts
            // as associated.
            return Registry.ClassesRoot.OpenSubKey(scheme, false) != null;
        }

        private void SetSubKeyValue(RegistryKey protocolKey)
        {
            foreach (var i in SubKeyValues)
            {
                using (var key = protocolKey.CreateSubKey(i.Item1))
                {
                    // An empty name in Item2 sets the sub-key's default value.
                    key.SetValue(i.Item2, i.Item3);
                }
            }
        }

        private void Register(RegistryKey protocolKey)
        {
            foreach (var i in KeyValues)
            {
                protocolKey.SetValue(i.Key, i.Value);
            }
            SetSubKeyValue(protocolKey);
        }

        /// <summary>
        /// Update the registry key 
        /// </summary>
        /// <param name="scheme"></param>
        private void RegisterScheme(string scheme)
        {
            // Any existing key is left as it is, even one that points at another program. Nothing
            // is overwritten.
            if (IsAssociated(scheme))
            {
                return;
            }
            // Administrators write under HKLM for all users, and others write under HKCU for
            // themselves only. SubKeyPath is joined directly to the scheme, so it must end with a
            // backslash.
            if (IsAdministrator())
            {
                using (var protocolKey = Registry.LocalMachine.CreateSubKey(SubKeyPath + scheme))
                {
                    Register(protocolKey);
                }
            }
            else
            {
                using (var protocolKey = Registry.CurrentUser.CreateSubKey(SubKeyPath + scheme))
                {
                    Register(protocolKey);
                }
            }
        }
    }
}
