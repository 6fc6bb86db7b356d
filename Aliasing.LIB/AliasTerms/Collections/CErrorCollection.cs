namespace Aliasing.LIB.AliasTerms.Collections
{
    using Aliasing.LIB.AliasTerms.Model;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents a collection of alias terms errors
    /// </summary>
    public class CErrorCollection
    {
        /// <summary>
        /// List of errors
        /// </summary>
        private List<CError> m_errors;

        /// <summary>
        /// Lookup index keyed by error id. Only AddError fills it, so GetErrorById falls back to the
        /// list for errors that reach it through the Errors setter or XML deserialization.
        /// </summary>
        private Dictionary<string, CError> m_errorDictionary;

        /// <summary>
        /// Initializes a new instance of the CErrorCollection class.
        /// </summary>
        public CErrorCollection()
        {
            this.m_errors = new List<CError>();
            m_errorDictionary = new Dictionary<string, CError>();
        }
        /// <summary>
        /// Gets or sets the errors collection
        /// </summary>
        [XmlElement("error")]
        public List<CError> Errors
        {
            get { return this.m_errors; }
            set { this.m_errors = value; }
        }
        /// <summary>
        /// Add error to the errors collection
        /// </summary>
        /// <param name="error">error to add</param>
        public void AddError(CError error)
        {
            if (null == error)
            {
                throw new ArgumentNullException("error");
            }

            m_errors.Add(error);
            // A duplicate id keeps both entries in the list, but the index holds only the last one
            // added, so lookups return the newest message.
            if (m_errorDictionary.ContainsKey(error.id))
            {
                m_errorDictionary[error.id] = error;
            }
            else
            {
                m_errorDictionary.Add(error.id, error);
            }
        }

        /// <summary>
        /// Formats the id with the invariant culture so that a key such as "12" matches the text of
        /// the id. A missing id returns an empty string rather than null.
        /// </summary>
        public string GetErrorById(int id)
        {
            if (!m_errorDictionary.ContainsKey(id.ToString(CultureInfo.InvariantCulture)))
            {
                CError found = m_errors.FindLast(e => e != null && e.id == id.ToString(CultureInfo.InvariantCulture));
                return found == null ? string.Empty : found.errorMessage;
            }

            CError result = m_errorDictionary[id.ToString(CultureInfo.InvariantCulture)];
            return result.errorMessage;
        }
    }
}
