namespace SecureClientCore.StyleProfile
{
	using Logging;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;
	using System.Xml.Linq;

	/// <summary>
	/// Contains all the shortcut settings for the client.
	/// </summary>
	public class ProfileShortcuts
	{
		private const string ShortcutNodeName = "shortcut";

		private const string KeyNodeName = "key";

		private const string NameAttribute = "name";

		/// <summary>
		/// Names that cannot be mapped become this value instead of throwing, so a bad key still
		/// leaves a shortcut entry.
		/// </summary>
		private const int UndefinedKeyValue = 7; /* There's no Undefined in Keys enum, we can't use Keys.None as it is used so informing the value manually */

		private readonly Dictionary<string, string> ModifiersKeys = new Dictionary<string, string>
		{
			{"CONTROL", "CONTROLKEY"},
			{"CTRL", "CONTROLKEY"},
			{"CTL", "CONTROLKEY"},
			{"ALT", "MENU"},
			{"LALT", "LMENU"},
			{"RALT", "RMENU"},
			{"SHIFT", "SHIFTKEY"},
			{"LSHIFT", "LSHIFTKEY"},
			{"RSHIFT", "RSHIFTKEY"},
			{"CAPSLOCK", "CAPITAL"},
			{"HOME", "HOME"},
			{"PAGEUP", "PRIOR"},
			{"PAGEDOWN", "NEXT"},
			{"END", "END"},
			{"LEFT", "LEFT"},
			{"RIGHT", "RIGHT"},
			{"UP", "UP"},
			{"DOWN", "DOWN"}         
		};

		/// <summary>
		/// Initializes a new instance of the ProfileShortcuts class.
		/// </summary>
		/// <param name="shortcuts">The default shortcuts.</param>
		public ProfileShortcuts(IEnumerable<XElement> shortcuts)
		{
			// Materialized here so keys map once. The DTO constructor stays lazy and re-maps and
			// re-logs on each enumeration.
			Shortcuts = ParseShortcuts(shortcuts).ToList();
		}

		/// <summary>
		/// Initializes a new instance of the ProfileShortcuts class.
		/// </summary>
		/// <param name="shortcuts">The default shortcuts.</param>
		public ProfileShortcuts(IEnumerable<ShortcutDto> shortcuts)
		{
			Shortcuts = ParseShortcuts(shortcuts);
		}

		/// <summary>
		/// Gets or sets the collection of shortcuts.
		/// </summary>
		public IEnumerable<Shortcut> Shortcuts { get; set; }

		private IEnumerable<Shortcut> ParseShortcuts(IEnumerable<ShortcutDto> shortcuts)
		{
			return shortcuts.Select(e => new Shortcut
			{
				Keys = new List<int>(e.Keys.Select(c => MapKey(c.Trim())))
			});
		}

		private IEnumerable<Shortcut> ParseShortcuts(IEnumerable<XElement> shortcuts)
		{
			return shortcuts.Descendants("shortcut").Select(e => new Shortcut
			{
				Keys = new List<int>(e.Descendants("key").Select(c => MapKey(c.Attribute("name").Value.Trim())))
			});
		}

		private int MapKey(string keyName)
		{
			// Matching is case-insensitive. For example, "ctrl" becomes "CONTROLKEY", which
			// Enum.TryParse reads as Keys.ControlKey (17).
			bool keyWasFound = ModifiersKeys.Keys.Any(c => keyName.Equals(c, System.StringComparison.OrdinalIgnoreCase));

            string key = keyWasFound ? ModifiersKeys[keyName.ToUpper()] : keyName;

			// Names outside the alias table are parsed directly as Keys names, ignoring case.
			if (!System.Enum.TryParse(key, true, out Keys keyValue))
			{
				Logger.GetInstance().LogError($"Mapping Key {keyName}", nameof(ProfileShortcuts), nameof(MapKey));
                return UndefinedKeyValue;
            }

			return (int)keyValue;
		}
	}
}
