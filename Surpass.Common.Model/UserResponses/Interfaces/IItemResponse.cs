/*
 * Declares a getter-only property that exposes item responses as a list of response pages.
 */
using Surpass.Common.Model.ItemResponses.Page;
using System.Collections.Generic;

namespace Surpass.Common.Model.UserResponses.Interfaces
{
    public interface IItemResponse
    {
        IList<ResponsePageModel> ItemResponses { get; }
    }
}
