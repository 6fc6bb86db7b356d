/*
 * Builds a code-to-message table from Errors/Errors_{lang}.xml under the application base
 * directory and serves it through one lazily created instance. For a language other than "en", the
 * English file decides which codes exist: each code gets the translated text if that file has it,
 * otherwise the English text with "%1" appended. Codes that appear only in the translated file are
 * dropped. Unknown codes produce a fixed fallback string rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Surpass.Common.Errors;

namespace SecureClientCore.Logging
{
    public class Errors : IErrorLookup
    {
        private const string DefaultLang = "en";
        /// <summary>
        /// Created by the first GetInstance call, so the language passed on that first call applies
        /// to every later call. No locking is done.
        /// </summary>
        private static Errors _instance;
        private readonly SortedDictionary<int, string> _translatedErrorLookup;

        private Errors(string lang = DefaultLang)
        {
            // A null or empty language falls back to "en".
            if (String.IsNullOrEmpty(lang)) lang = DefaultLang;
            _translatedErrorLookup = new SortedDictionary<int, string>();
            if (lang != DefaultLang)
            {
                var translatedErrorDictionary = new SortedDictionary<int, string>();
                var defaultErrorDictionary = new SortedDictionary<int, string>();

                PopulateErrorMessageLookup(lang, translatedErrorDictionary);
                PopulateErrorMessageLookup(DefaultLang, defaultErrorDictionary);
                foreach (var tkvPair in defaultErrorDictionary)
                {
                    if (translatedErrorDictionary.ContainsKey(tkvPair.Key))
                        _translatedErrorLookup.Add(tkvPair.Key, translatedErrorDictionary[tkvPair.Key]);
                    else
                    {
                        // For example, English text "Timeout" for a code missing from the
                        // translated file is stored as "Timeout%1".
                        var newErrorMessage = string.Format(CultureInfo.InvariantCulture, "{0}%1", tkvPair.Value);
                        _translatedErrorLookup.Add(tkvPair.Key, newErrorMessage);
                    }
                }
            }
            else
                PopulateErrorMessageLookup(DefaultLang, _translatedErrorLookup);
        }

        /// <summary>
        /// Adds each Error element's integer code attribute and text content. A bad element, such
        /// as one with a missing or non-numeric code or a code that is already present, is logged
        /// and skipped. An unreadable file is logged and leaves the dictionary with whatever was
        /// added before the failure.
        /// </summary>
        private void PopulateErrorMessageLookup(string lang, SortedDictionary<int, string> errorDictionary)
        {
            try
            {
                int errorCode;
                string errorMessage;
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Errors", string.Format(CultureInfo.InvariantCulture, "Errors_{0}.xml", lang));
                // A null XmlResolver stops the reader from fetching external resources referenced
                // by the file.
                using (XmlReader reader = new XmlTextReader(path) { XmlResolver = null })
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element) continue;
                        try
                        {
                            if (reader.LocalName != "Error") continue;
                            reader.MoveToContent();
                            errorCode = int.Parse(reader.GetAttribute("code"));
                            errorMessage = reader.ReadElementContentAsString();
                            errorDictionary.Add(errorCode, errorMessage);
                        }
                        catch (Exception ex)
                        {
                            Logger.GetInstance().LogException(ex, "Errors", "PopulateErrorMessageLookup");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogError("Cannot populate error message lookup. Error : " + ex.Message, "Errors", "PopulateErrorMessageLookup");
            }
        }


        public static Errors GetInstance(string lang = DefaultLang)
        {
            if (_instance == null) _instance = new Errors(lang);
            return _instance;
        }

        /// <summary>
        /// Returns "no error code matching given code" after logging when the code is not in the
        /// table.
        /// </summary>
        public string GetErrorMessage(int errorCode)
        {
            try
            {
                return _translatedErrorLookup[errorCode];
            }
            catch (KeyNotFoundException ex)
            {
                Logger.GetInstance().LogException(ex, "Errors", "GetErrorMessage");
                return "no error code matching given code";
            }
        }

        public string GetErrorMessage(EErrorCodes errorCode)
        {
            return GetErrorMessage((int)errorCode);
        }

        /// <summary>
        /// The language argument is ignored, since the language was fixed when the instance was
        /// built.
        /// </summary>
        public string GetErrorMessage(string language, int errorCode)
        {
            return GetErrorMessage(errorCode);
        }

        /// <summary>
        /// The message is used as a composite format string. A "%1" suffix on a fallback message is
        /// not a format item and stays literal, and string.Format throws if the message refers to
        /// more items than values holds.
        /// </summary>
        public string GetErrorMessage(string language, int errorCode, params object[] values)
        {
            return string.Format(GetErrorMessage(errorCode), values);
        }
    }
}
