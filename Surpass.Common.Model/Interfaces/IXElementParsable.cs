/*
 * Builds a T from an XElement; because T is covariant, a parser for a derived type can stand in
 * for one for its base type.
 */
using System.Xml.Linq;

namespace Surpass.Common.Model.Interfaces
{
    public interface IXElementParsable<out T>
    {
        T ParseXElement(XElement element);
    }
}
