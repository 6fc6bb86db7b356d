/*
 * Creates the registry entries for a URI scheme or file type when HKEY_CLASSES_ROOT has no key for
 * it yet. Update stores the subkey path and both value lists in properties, then hands the scheme
 * to UpdateElement. UpdateElement creates the key under HKEY_LOCAL_MACHINE for an administrator or
 * under HKEY_CURRENT_USER otherwise, and passes it to AddMappings. AddMappings writes the
 * top-level values and then calls AddMappingsCompleted for the nested subkeys, so both lists must
 * be set before either runs. GetApplicationLocation supplies the executable path that callers put
 * into command values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Security.Principal;

namespace SecureClientInitialRun.RegistryUpdate
{
    public class UpdateRegistry
    {

        public List<KeyValuePair<string,string>> KeyValues { get; set; }

        public List<Tuple<string, string, string>> SubKeyValues { get; set; }

        /// <summary>
        /// Each tuple is (subkey name, value name, data); CreateSubKey opens or creates the subkey
        /// under the given key, and an empty value name sets that subkey's default value.
        /// </summary>
        private void AddMappingsCompleted(RegistryKey keystosubmit)
        {

            foreach (var keyvalue in this.SubKeyValues)
            {
                using (RegistryKey rk = keystosubmit.CreateSubKey(keyvalue.Item1))
                {
                    rk.SetValue(keyvalue.Item2, keyvalue.Item3);
                }
            }
        }

        private void AddMappings(RegistryKey keystosubmit)
        {

            foreach (var keyvalue in this.KeyValues)
            {
                keystosubmit.SetValue(keyvalue.Key, keyvalue.Value);
            }

            AddMappingsCompleted(keystosubmit);
        }

        private string SubKeyPath { get; set; }

        /// <summary>
        /// Starts from the running process's main module path; a non-empty override keeps the
        /// directory and replaces only the file name, so C:\App\run.exe with "viewer.exe" gives
        /// C:\App\viewer.exe.
        /// </summary>
        public string GetApplicationLocation(string overrideExeName)
        {

            string target = Process.GetCurrentProcess().MainModule.FileName;

            if (overrideExeName != string.Empty)
            {
                var directory = Path.GetDirectoryName(target);

                var fileName = Path.Combine(directory, overrideExeName);

                target = fileName;

            }

            return target;

        }

        public void Update(string scheme, string subKeyPath, List<KeyValuePair<string, string>> keyValues, List<Tuple<string, string, string>> subKeyValues)
        {
            this.SubKeyPath = subKeyPath;
            this.KeyValues = keyValues;
            this.SubKeyValues = subKeyValues;

            // A one-element array, so Array.ForEach calls UpdateElement exactly once, for the
            // scheme.
            string[] scopes = {scheme};


            Array.ForEach(scopes, (item) =>
            {
                UpdateElement(item);
            });


        }

        public bool IsAssociated(string extension)
        {
            return Registry.ClassesRoot.OpenSubKey(extension) != null;
          
        }

        /// <summary>
        /// With UAC active, IsInRole reports Administrator only when the process runs elevated.
        /// </summary>
        public bool IsAdministrator()
        {
            return (new WindowsPrincipal(WindowsIdentity.GetCurrent())).IsInRole(WindowsBuiltInRole.Administrator);
        }

        private void UpdateElement(string element)
        { 
	
            // HKEY_CLASSES_ROOT merges the machine and user class keys, so an existing
            // registration in either hive means nothing is written and the existing values stay as
            // they are.
            bool isAssociated = this.IsAssociated(element);


            if (!isAssociated)
            {
                bool isAdministrator = this.IsAdministrator();

                if (isAdministrator)
                {

                    // SubKeyPath and element are joined with no separator, so the path must end
                    // with a backslash for the element to become a child key.
                    using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(this.SubKeyPath + element))
                    {
                        AddMappings(rk);
                    }
	
                }
                else
                {

                    using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(this.SubKeyPath + element))
                    {
                        AddMappings(rk);
                    }
                }

            }



	
        }
    }
}
