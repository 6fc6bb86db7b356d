/*
 * Reads the language list from an XML string given at construction and answers lookups against it.
 * Most lookups go through a CLanguageCollection parsed once per instance and then kept.
 * GetLanguageFromCode instead re-parses the XML on every call and matches on the name attribute.
 */
using System.Xml;
using Aliasing.LIB.AliasTerms.Collections;
using Aliasing.LIB.AliasTerms.Model;
using Aliasing.LIB.Utilities;

namespace Aliasing.LIB
{
    internal class CLanguageManager
    {
        public CLanguageManager(string languageXml)
        {
            this.m_LanguageXml = languageXml;
        }

        private string m_LanguageXml;
        private CLanguageCollection m_languageCollection;

        private CLanguageCollection getAvailableLanguages()
        {
            setLanguageCollection();
            return m_languageCollection;
        }

        private void setLanguageCollection()
        {
            // Parsing happens once; later calls reuse the collection even if m_LanguageXml would
            // now parse differently.
            if (m_languageCollection == null)
            {
                var langCollection = new CLanguageCollection();

                var langDoc = new XmlDocument();
                langDoc.LoadXml(this.m_LanguageXml);

                var languageList = langDoc.SelectSingleNode("//languages");
                // Each child of the first languages element becomes one CLanguage.
                foreach (XmlNode childNode in languageList.ChildNodes)
                {
                    var language = new CLanguage(childNode);
                    langCollection.AddLanguage(language);
                }

                this.m_languageCollection = langCollection;
            }  
        }

        public CLanguage GetLanguageFromCode(string languageCode)
        {
            CLanguage retLanguage = null;

            if (!string.IsNullOrEmpty(languageCode))
            {
                var langDoc = new XmlDocument();
                langDoc.LoadXml(this.m_LanguageXml);
                XmlNode node = null;
                // Unlike setLanguageCollection, this query finds language elements at any depth
                // below languages; the first exact, case-sensitive name match wins.
                foreach (XmlNode candidate in langDoc.SelectNodes("//languages//language"))
                {
                    var nameAttribute = candidate.Attributes == null ? null : candidate.Attributes["name"];
                    if (nameAttribute != null && nameAttribute.Value == languageCode)
                    {
                        node = candidate;
                        break;
                    }
                }
                if (node == null)
                {
                    return null;
                }

                retLanguage = new CLanguage(node);
            }
            return retLanguage;
        }

        public string GetAvailableLanguagesInXmlString()
        {
            var retXml = CSerializer.SerializeObject(this.getAvailableLanguages());

            var xDoc = new XmlDocument();
            xDoc.LoadXml(retXml);

            return xDoc.SelectSingleNode("//languages").OuterXml;
        }

        public bool CheckLanguageExists(string languageCode)
        {
            var languages = this.getAvailableLanguages();
            foreach (var language in languages.Languages)
            {
                // Names are compared exactly, so "FR" does not match "fr".
                if (language.name == languageCode)
                {
                    return true;
                }
            }

            return false;
        }



        public string DefaultLanguageCode
        {
            get
            {
                this.setLanguageCollection();
                // An empty string, not null, is returned when the collection has no default
                // language.
                return this.m_languageCollection.DefaultLanguage == null
                    ? string.Empty
                    : this.m_languageCollection.DefaultLanguage.name;
            }
        }
    }
}
