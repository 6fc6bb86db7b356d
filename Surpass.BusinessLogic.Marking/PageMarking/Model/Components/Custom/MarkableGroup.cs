/*
 * Base for marking groups nested in custom components, taking Id from the element's ID attribute,
 * or empty when missing.
 */
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.Utility;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Custom
{
    internal abstract class MarkableGroup : MarkableComponent
    {
        protected MarkableGroup(XElement componentXml) : base(componentXml)
        {
            Id = componentXml.GetAttributeValue("ID", string.Empty);
        }
    }
}
