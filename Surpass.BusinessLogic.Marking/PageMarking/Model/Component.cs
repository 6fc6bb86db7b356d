using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces;
using Surpass.Common.Utility.Xml.Shared;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model
{
    /// <summary>
    /// Components present in page will inherited from this class.
    /// </summary>
    internal abstract class Component : IComponent, ISerialisableComponent
    {
        public string Id { get; set; }

        /// <summary>
        /// Gets the corresponding element in candidate XML.
        /// </summary>
        /// <param name="candidateElement">The candidate element.</param>
        /// <param name="descendantType">Type of the descendant.</param>
        /// <param name="matchingAttribute">The matching attribute.</param>
        /// <param name="attributeValue">The attribute value.</param>
        /// <returns></returns>
        protected XElement GetCorrespondingElementInCandidateXml(XElement candidateElement, string descendantType,
            string matchingAttribute, string attributeValue)
        {
            if (candidateElement == null)
            {
                return null;
            }

            // Only the first descendant whose attribute matches is returned. An element missing
            // the attribute is read as an empty string, so it matches an empty attributeValue.
            return
                candidateElement.Descendants(descendantType)
                    .FirstOrDefault(el => el.GetAttributeValue(matchingAttribute, string.Empty) == attributeValue);
        }

        /// <summary>
        /// Serialises a boolean into an int representation (0/1).
        /// </summary>
        /// <param name="aBool">if set to <c>true</c> [a bool].</param>
        /// <returns></returns>
        protected string SerialiseBool(bool aBool)
        {
            // Booleans are written as 1 or 0, not true or false.
            return aBool ? "1" : "0";
        }

        public abstract XElement Serialise();
    }
}
