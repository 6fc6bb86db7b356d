/*
 * Builds an entity from an XElement by creating a fresh TParser on each call and returning its
 * ParseXElement result.
 */
using System.Xml.Linq;
using Surpass.Common.Model.Interfaces;

namespace Surpass.Common.Model
{
    public static class XElementModelEntityFactory
    {
        public static TEntity Parse<TParser, TEntity>(XElement element) where TParser: IXElementParsable<TEntity>, new()
	    {
            return new TParser().ParseXElement(element);
	    }
    }
}
