/*
 * Extends the item-response contract with a method that reads an XML document and yields response
 * page models.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Surpass.Common.Model.ItemResponses.Page;

namespace Surpass.Common.Model.UserResponses.Interfaces
{
    public interface IUserResponse : IItemResponse
    {
        IEnumerable<ResponsePageModel> ParseUserResponse(XDocument document);
    }
}
