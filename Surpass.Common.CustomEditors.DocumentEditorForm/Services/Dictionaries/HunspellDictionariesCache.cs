namespace Surpass.Common.CustomEditors.DocumentEditorForm.Services.Dictionaries
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using DevExpress.XtraSpellChecker;

    /// <summary>
    /// The spell-check dictionaries shipped in the "Dictionaries" folder beside this assembly: each
    /// pair "xx_YY.dic" + "xx_YY.aff" is the dictionary of culture xx-YY. The folder is read once;
    /// every editor form shares the list, and a dictionary's words are read on first use.
    /// </summary>
    public static class HunspellDictionariesCache
    {
        private const string DictionariesFolderName = "Dictionaries";

        private static readonly Lazy<IReadOnlyList<HunspellDictionary>> Dictionaries =
            new Lazy<IReadOnlyList<HunspellDictionary>>(() => LoadDictionaries(Path.Combine(
                Path.GetDirectoryName(typeof(HunspellDictionariesCache).Assembly.Location) ?? string.Empty,
                DictionariesFolderName)));

        public static IEnumerable<HunspellDictionary> GetDictionaries()
        {
            return Dictionaries.Value;
        }

        internal static IReadOnlyList<HunspellDictionary> LoadDictionaries(string folder)
        {
            if (!Directory.Exists(folder))
                return new List<HunspellDictionary>();

            return Directory.GetFiles(folder, "*.dic")
                .OrderBy(path => path, StringComparer.OrdinalIgnoreCase)
                .Select(path => new { path, grammar = Path.ChangeExtension(path, ".aff"), culture = GetCulture(Path.GetFileNameWithoutExtension(path)) })
                .Where(entry => entry.culture != null && File.Exists(entry.grammar))
                .Select(entry => new HunspellDictionary { DictionaryPath = entry.path, GrammarPath = entry.grammar, Culture = entry.culture })
                .ToList();
        }

        private static CultureInfo GetCulture(string name)
        {
            try
            {
                var culture = CultureInfo.GetCultureInfo(name.Replace('_', '-'));
                return string.IsNullOrEmpty(culture.Name) ? null : culture;
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }
    }
}
