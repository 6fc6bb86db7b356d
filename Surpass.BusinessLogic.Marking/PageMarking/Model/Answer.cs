using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model
{
    /// <summary>
    /// Answer
    /// </summary>
    public class Answer
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Answer"/> class.
        /// </summary>
        /// <param name="componentXml">The component XML.</param>
        public Answer(XElement componentXml)
        {
            // When the attribute is missing, Value stays null.
            if (componentXml.Attribute("value") != null)
            {
                Value = componentXml.Attribute("value").Value;
            }
        }

        /// <summary>
        /// Returns as ANSWER tag.
        /// </summary>
        /// <value>
        /// The answer.
        /// </value>
        public XElement AsComponentItem
        {
            get
            {
                var answerXml = new XElement("ANSWER");
                // A null Value produces an ANSWER element with no value attribute, because
                // SetAttributeValue adds no attribute for null.
                answerXml.SetAttributeValue("value", Value);
                return answerXml;
            }
        }
    }
}
