/*
 * Loads numbered error messages from Errors.{lang}.xml files under ZALNOLIAExamSettings in the
 * application's base directory and answers lookups by code through one shared instance. For a
 * language other than English, the English file decides which codes exist. Each code takes the
 * translated text when that file has it, otherwise the English text prefixed with "(NO ERROR
 * TRANSLATION FOUND)". Codes found only in the translated file are dropped, and lookups of unknown
 * codes give a fixed fallback message.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Surpass.Common.Errors;
using SecureClientCore.Logging;

namespace SecureClientCore.Logging
{

    public class Errors : IErrorLookup
    {
        private const string DefaultLang = "en";

        private static Errors _instance;
        private readonly SortedDictionary<int, string> _translatedErrorLookup;
        
        private Errors(string lang = DefaultLang)
        {
            // Null or empty lang falls back to English, which is read straight into the lookup
            // without any merging.
            if (string.IsNullOrEmpty(lang))
            {
                lang = "en";
            }
            _translatedErrorLookup = new SortedDictionary<int, string>();
            if (!(lang == "en"))
            {
                SortedDictionary<int, string> dictionary = new SortedDictionary<int, string>();
                ProcessLanguageSpecificFile(lang, dictionary);
                SortedDictionary<int, string> dictionary2 = new SortedDictionary<int, string>();
                ProcessLanguageSpecificFile("en", dictionary2);
                foreach (KeyValuePair<int, string> current in dictionary2)
                {
                    if (dictionary.ContainsKey(current.Key))
                    {
                        _translatedErrorLookup.Add(current.Key, dictionary[current.Key]);
                    }
                    else
                    {
                        // With English text "Disk full" and no translation, the stored message is
                        // "(NO ERROR TRANSLATION FOUND)Disk full".
                        string str2 = string.Format(CultureInfo.InvariantCulture, "(NO ERROR TRANSLATION FOUND){0}", current.Value);
                        _translatedErrorLookup.Add(current.Key, str2);
                    }
                }
            }
            else
            {
                ProcessLanguageSpecificFile("en", _translatedErrorLookup);
            }
        }

        /// <summary>
        /// Adds one entry per description element, keyed by its integer id attribute. A missing or
        /// non-numeric id, or a duplicate id, is logged and that element skipped. A missing or
        /// unreadable file is logged and leaves dict holding whatever was read before the error.
        /// </summary>
        private void ProcessLanguageSpecificFile(string lang, SortedDictionary<int, string> dict)
        {
            try
            {
                using (XmlTextReader reader = new XmlTextReader(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ZALNOLIAExamSettings", string.Format(CultureInfo.InvariantCulture, "Errors.{0}.xml", lang))))
                {
                    // Stops the reader from resolving external resources such as DTDs.
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                try
                                {
                                    if (reader.LocalName == "description")
                                    {
                                        reader.MoveToContent();
                                        int key = int.Parse(reader.GetAttribute("id"));
                                        string content = reader.ReadElementContentAsString();
                                        dict.Add(key, content);
                                    }
                                }
                                catch (System.Exception exception)
                                {
                                    Logger.GetInstance().LogException(exception, "NortaRix.ExamSystem.SecureClient.Errors", "ProcessLanguageSpecificFile");
                                }
                                break;
                        }
                    }
                }
            }
            catch (System.Exception exception2)
            {
                Logger.GetInstance().LogError("Exception processing file: " + exception2.Message, "NortaRix.ExamSystem.SecureClient.Errors", "ProcessLanguageSpecificFile");
            }
        }

        /// <summary>
        /// The first call fixes the language; later calls return the same instance whatever lang
        /// they pass.
        /// </summary>
        public static Errors GetInstance(string lang = "en")
        {
            if (_instance == null)
            {
                _instance = new Errors(lang);
            }
            return _instance;
        }

        public string GetErrorMessage(int errorCode)
        {
            try
            {
                return _translatedErrorLookup[errorCode];
            }
            catch (KeyNotFoundException exception)
            {
                Logger.GetInstance().LogException(exception, "NortaRix.ExamSystem.SecureClient", "GetErrorMessage");
                // Unknown codes are logged and answered with this fixed text instead of an
                // exception.
                return "No error message could be found";
            }
        }

        public string GetErrorMessage(EErrorCodes errorCode)
        {
            return this.GetErrorMessage((int)errorCode);
        }

        /// <summary>
        /// language is not used; the answer comes from the language chosen when the instance was
        /// built.
        /// </summary>
        public string GetErrorMessage(string language, int errorCode)
        {
            return this.GetErrorMessage(errorCode);
        }

        /// <summary>
        /// Fills placeholders in the message: "File {0} missing" with "a.xml" gives "File a.xml
        /// missing". The fallback text has no placeholders and comes back unchanged.
        /// </summary>
        public string GetErrorMessage(string language, int errorCode, params object[] values)
        {
            return string.Format(this.GetErrorMessage(errorCode), values);
        }
    }
}
