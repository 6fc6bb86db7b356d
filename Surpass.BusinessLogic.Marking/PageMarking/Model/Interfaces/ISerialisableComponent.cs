/*
 * Declares writing a component out as an XML element.
 */
using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces
{
    internal interface ISerialisableComponent
    {
        XElement Serialise();
    }
}
