/*
 * Builds a list of client applications from the subkeys of a local-machine registry key. Each
 * entry is reduced to an executable name, and the list answers whether a process name contains any
 * of them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace ProcessInvigilation
{
	public class RegistryEntities
	{
		public RegistryEntities()
		{
			GetBrowsersFromRegistry();
		}

		public List<RegistryEntity> Browsers => _contextList;

		/// <summary>
		/// This is a case-insensitive substring test: application foo matches the process names foo
		/// and Foo64. An empty list always gives false.
		/// </summary>
		public bool Exists(string nameToLookFor)
		{
			foreach (var browser in _contextList)
			{
				if (nameToLookFor.ToLower(CultureInfo.CurrentCulture).Contains(browser.Application.ToLower(CultureInfo.CurrentCulture)) == false)
					continue;

				return true;
			}

			return false;
		}

		private void GetBrowsersFromRegistry()
		{
			var key = Registry.LocalMachine;
			key = key.OpenSubKey(Literals.Clients);
			if (key != null)
			{
				Array.ForEach(key.GetSubKeyNames(), subKeyName =>
				{
					using (var subKey = key.OpenSubKey(subKeyName))
					{
						_contextList.Add(new RegistryEntity(subKey));
					}
				});
			}
		}

		private readonly List<RegistryEntity> _contextList = new List<RegistryEntity>();
	}

	public class RegistryEntity : RegistryEntryBase
	{
		public RegistryEntity(RegistryKey key)
		{
			FullPath = GetBrowserExeFromRegistryKey(key);
			Application = GetExeName(FullPath);
		}

		public string FullPath { get; set; }

		public string Application { get; set; }
	}

	public class RegistryEntryBase
	{
		protected static string GetBrowserExeFromRegistryKey(RegistryKey key)
		{
			return key.OpenSubKey(Literals.Command).GetValue(string.Empty).ToString().Replace(@"""", string.Empty);
		}

		protected static string GetExeName(string path)
		{
			var name = new FileInfo(path).Name;

			// Keeps the text before the first dot, so foo.exe gives foo. The name chrome, in any
			// letter case, is replaced by Literals.GoogleChrome.
			var exeName = name.Split('.')[0];
			var result = exeName.ToLower(CultureInfo.CurrentCulture) == "chrome" ? Literals.GoogleChrome : exeName;
			return result;
		}
	}
}
