/*
 * Converts an IItemResponse into a sequence of DeliveredItemResponse records, each an item id with
 * its response text.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces
{
    using System.Collections.Generic;
    using Common.Model.UserResponses.Interfaces;
    using Framework.Models;

    internal interface IDeliveredItemResponseMapper
    {
        IEnumerable<DeliveredItemResponse> Map(IItemResponse respondedItems);
    }
}
