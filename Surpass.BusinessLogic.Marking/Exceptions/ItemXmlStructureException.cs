/*
 * Exception signalling that an item's XML does not have the expected structure.
 */
using System;

namespace Surpass.BusinessLogic.Marking.Exceptions
{
    public class ItemXmlStructureException: Exception
    {
        public ItemXmlStructureException(string message) : base(message)
        {
            
        }
    }
}
