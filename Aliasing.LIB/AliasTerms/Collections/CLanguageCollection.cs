namespace Aliasing.LIB.AliasTerms.Collections
{
    using Aliasing.LIB.AliasTerms.Model;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents a collection of languages
    /// </summary>
    [XmlRoot("languages")]
    public class CLanguageCollection
    {
        /// <summary>
        /// Collection of languages
        /// </summary>
        private List<CLanguage> m_languages;

        /// <summary>
        /// Initializes a new instance of the CLanguageCollection class.
        /// </summary>
        public CLanguageCollection()
        {
            this.m_languages = new List<CLanguage>();
        }
        /// <summary>
        /// Gets or sets the languages collection
        /// </summary>
        [XmlElement("language")]
        public List<CLanguage> Languages
        {
            get { return this.m_languages; }
            set { this.m_languages = value; }
        }
        /// <summary>
        /// Gets the default language
        /// </summary>
        public CLanguage DefaultLanguage
        {
            get
            {
                // Returns the first language flagged as default, in list order. If several are
                // flagged, the later ones are ignored.
                foreach (CLanguage language in m_languages)
                {
                    if (language.IsDefault)
                    {
                        return language;
                    }
                }
                // Null when the list is empty or when no language is flagged as default, so
                // callers must check for it.
                return null;
            }
        }
        /// <summary>
        /// Add language to languages collection
        /// </summary>
        /// <param name="language">language to add</param>
        public void AddLanguage(CLanguage language)
        {
            // No null check and no duplicate check here, unlike the keyed collections.
            this.m_languages.Add(language);
        }
    }
}
