/*
 * Declares section marking from structure XML by section id, with a detailed variant taking
 * optional rounding places.
 */
using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.SectionMarking.Interfaces
{
    public interface ISectionMarker
    {

        SectionMarkResult MarkSection(XElement structureXml, int sectionId);

        SectionMarkDetailResult MarkSectionForMarkingDetails(XElement structureXml, int sectionId, int? roundingDecimalPlaces = null);
    }
}
