namespace Aliasing.LIB.AliasTerms.Collections
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Aliasing.LIB.AliasTerms.Model;

    /// <summary>
    /// Represents a collection of months
    /// </summary>
    public class CMonthCollection
    {
        /// <summary>
        /// List of months
        /// </summary>
        private List<CMonth> m_months;

        /// <summary>
        /// Initializes a new instance of the CMonthCollection class.
        /// </summary>
        public CMonthCollection()
        {
            // Months keep the order in which they were added or deserialized. Nothing here sorts
            // or checks for duplicates.
            this.m_months = new List<CMonth>();
        }
        /// <summary>
        /// Gets or sets the months collection
        /// </summary>
        [XmlElement("month")]
        public List<CMonth> Months
        {
            get { return this.m_months; }
            set { this.m_months = value; }
        }
        /// <summary>
        /// Add month to the months collection
        /// </summary>
        /// <param name="month">month to add</param>
        public void AddMonth(CMonth month)
        {
            // No null or duplicate checks, so any entry is appended as given.
            this.m_months.Add(month);
        }
    }
}
