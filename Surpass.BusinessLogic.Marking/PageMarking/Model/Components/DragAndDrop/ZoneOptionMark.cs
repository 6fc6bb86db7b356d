/*
 * Reads one zone-and-option mark combination from XML: the mark from mk and the ids of its single
 * Z and single OPT descendants.
 */
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.Utility;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.DragAndDrop
{
    internal class ZoneOptionMark
    {
        public ZoneOptionMark(XElement zoneOptionCombinationElement)
        {
            Mark = zoneOptionCombinationElement.GetAttributeValue("mk", 0);
            // Single throws unless exactly one Z, and likewise one OPT, exists under the element;
            // missing id attributes default to 0.
            ZoneId = zoneOptionCombinationElement.Descendants("Z").Single().GetAttributeValue("id", 0);
            OptionId = zoneOptionCombinationElement.Descendants("OPT").Single().GetAttributeValue("id", 0);
        }

        public int ZoneId { get; }

        public int OptionId { get; }

        public int Mark { get; }
    }
}
