// A stand-in for DevExpress.XtraSpellChecker, written from the callers in 001 and 002: the
// dictionaries are Hunspell .dic/.aff pairs read and queried through WeCantSpell.Hunspell.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using WeCantSpell.Hunspell;

namespace DevExpress.XtraSpellChecker
{
    /// <summary>A Hunspell dictionary for one culture; the word list is read on first use.</summary>
    public class HunspellDictionary
    {
        private WordList _wordList;

        public string DictionaryPath { get; set; }
        public string GrammarPath { get; set; }
        public CultureInfo Culture { get; set; }

        internal WordList WordList => _wordList ?? (_wordList = WordList.CreateFromFiles(DictionaryPath, GrammarPath));
    }

    public class DictionaryCollection : Collection<HunspellDictionary>
    {
    }

    public class SpellCheckerUnhandledExceptionEventArgs : EventArgs
    {
        public SpellCheckerUnhandledExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void SpellCheckerUnhandledExceptionEventHandler(object sender, SpellCheckerUnhandledExceptionEventArgs e);

    public class SpellChecker : Component
    {
        public SpellChecker()
        {
        }

        public SpellChecker(IContainer container)
        {
            container.Add(this);
        }

        public event SpellCheckerUnhandledExceptionEventHandler UnhandledException;

        public DictionaryCollection Dictionaries { get; } = new DictionaryCollection();
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();

        /// <summary>
        /// Suggestions for a misspelled word, from the dictionary of the culture (or of its
        /// language); none for a correct word or when no dictionary fits.
        /// </summary>
        public IEnumerable<string> GetSuggestions(string word, CultureInfo culture)
        {
            try
            {
                var dictionary = Dictionaries.FirstOrDefault(d => d.Culture != null && d.Culture.Name == culture?.Name)
                    ?? Dictionaries.FirstOrDefault(d => d.Culture != null && d.Culture.TwoLetterISOLanguageName == culture?.TwoLetterISOLanguageName);
                if (dictionary == null || dictionary.WordList.Check(word))
                    return Enumerable.Empty<string>();
                return dictionary.WordList.Suggest(word).ToList();
            }
            catch (Exception exception)
            {
                var args = new SpellCheckerUnhandledExceptionEventArgs(exception);
                UnhandledException?.Invoke(this, args);
                if (!args.Handled)
                    throw;
                return Enumerable.Empty<string>();
            }
        }
    }
}
