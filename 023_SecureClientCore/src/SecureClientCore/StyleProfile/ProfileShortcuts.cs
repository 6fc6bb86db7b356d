/*
 * Turns shortcut definitions into Shortcut objects whose Keys are Windows Forms Keys codes. The
 * definitions come either as XML shortcut elements with key children or as ShortcutDto lists. Each
 * key name is trimmed and mapped through an alias table to a Keys enum name, then parsed ignoring
 * case. Names that still fail to parse are logged and replaced by a fixed fallback code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SecureClientCore.Logging;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace SecureClientCore.StyleProfile
{
    public class ProfileShortcuts
    {
        private const string ShortcutNodeName = "shortcut";
        private const string KeyNodeName = "key";
        private const string NameAttribute = "name";
        /// <summary>
        /// Returned for any key name that cannot be parsed, so a bad name does not throw but still
        /// adds an entry to the list.
        /// </summary>
        private const Int32 UndefinedKeyValue = 7;

        /// <summary>
        /// Maps alias spellings to Keys enum names, for example PageUp to PRIOR; every lookup key
        /// is upper case, which GetKey relies on when indexing.
        /// </summary>
        private readonly Dictionary<String, String> ModifiersKeys = new Dictionary<String, String>
        {
             {"CONTROL","CONTROLKEY"},
             {"CTRL","CONTROLKEY"},
             {"CNTRL","CONTROLKEY"},
             { "ALT","MENU"},
             { "OPTION","MENU"},
             { "OPT","MENU"},
             { "SHIFT","SHIFTKEY"},
             { "SHFT","SHIFTKEY"},
             { "SHF","SHIFTKEY"},
             { "DEL","DELETE"},
             { "PAGEUP","PRIOR"},
             { "PAGEDOWN","NEXT"},
             { "WINDOWS","LWIN"},
             { "WIN","LWIN"},
             { "NUMLOCK","NUMLOCK"},
             { "NUM","NUMLOCK"},
             { "SCROLLLOCK","SCROLL"},
             { "DECIMAL","DECIMAL"},
             { "SEPARATOR","SEPARATOR"},
             { "SEP","SEPARATOR"}
        };

        public ProfileShortcuts(IEnumerable<XElement> shortcuts)
        {
            // The XML path is materialised at once, so key errors are logged only at construction.
            Shortcuts = GetShortcuts(shortcuts).ToList();
        }

        public ProfileShortcuts(IEnumerable<ShortcutDto> shortcuts)
        {
            // The DTO path stays deferred: the mapping and its error logging run again on each
            // enumeration of Shortcuts.
            Shortcuts = GetShortcuts(shortcuts);
        }

        public IEnumerable<Shortcut> Shortcuts { get; set; }

        private IEnumerable<Shortcut> GetShortcuts(IEnumerable<ShortcutDto> shortcuts)
        {
            return shortcuts.Select(MapParsedShortcut);
        }

        private IEnumerable<Shortcut> GetShortcuts(IEnumerable<XElement> shortcuts)
        {
            // Descendants searches each passed element, at any depth, for shortcut elements.
            return shortcuts.Descendants(ShortcutNodeName).Select(MapShortcut);
        }

        private Int32 GetKey(String keyName)
        {
            var value = String.Empty;
            // Matches aliases ignoring case, then indexes with the upper-cased name; for example
            // "Ctrl" becomes CONTROLKEY, which parses to Keys.ControlKey, 17.
            if (ModifiersKeys.Keys.Any(key => keyName.Equals(key, StringComparison.OrdinalIgnoreCase)))
            {
                value = ModifiersKeys[keyName.ToUpper()];  
            }
            else
            {
                value = keyName;
            }

            // Names outside the alias table go straight to Enum.TryParse, so "a" gives Keys.A, 65.
            if (!Enum.TryParse(value, true, out Keys key))
            {
                Logger.GetInstance().LogError(
                    String.Format("Something is wrong with the shortcut keys name:{0};验证快捷方式键名称是否存在错误 :{0}", keyName),
                    MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name);
                return UndefinedKeyValue;
            }

            return (Int32)key;
        }

        private Shortcut MapParsedShortcut(ShortcutDto shortcut)
        {
            return new Shortcut
            {
                Keys = shortcut.Keys.Select(a => GetKey(a.Trim())).ToList()
            };
        }

        private Shortcut MapShortcut(XElement shortcut)
        {
            return new Shortcut
            {
                Keys = shortcut.Descendants(KeyNodeName).Select(a => GetKey(a.Attribute(NameAttribute).Value.Trim())).ToList()
            };
        }
    }
}
