namespace Aliasing.LIB.AliasTerms.Collections
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Aliasing.LIB.AliasTerms.Model;

    /// <summary>
    /// Represents a collection of question types
    /// </summary>
    public class CQuestionTypeCollection
    {
        /// <summary>
        /// List of question types
        /// </summary>
        private List<CQuestionType> m_questionTypes;

        /// <summary>
        /// Initializes a new instance of the CQuestionTypeCollection class.
        /// </summary>
        public CQuestionTypeCollection()
        {
            // Question types keep insertion order. There is no keyed lookup for them.
            this.m_questionTypes = new List<CQuestionType>();
        }
        /// <summary>
        /// Gets or sets the question types collection
        /// </summary>
        [XmlElement("type")]
        public List<CQuestionType> QuestionTypes
        {
            get { return this.m_questionTypes; }
            set { this.m_questionTypes = value; }
        }
        /// <summary>
        /// Add question type to the question types collection
        /// </summary>
        /// <param name="permission">question type to add</param>
        public void AddQuestionType(CQuestionType permission)
        {
            // The parameter name is misleading: the value is a question type. It is appended
            // without a null check.
            this.m_questionTypes.Add(permission);
        }
    }
}
