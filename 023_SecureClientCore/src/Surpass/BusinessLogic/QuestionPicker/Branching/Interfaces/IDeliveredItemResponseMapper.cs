using System.Collections.Generic;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Model.UserResponses.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces
{
    /// <summary>
    /// This component will provide the base for mapping the item response instance to
    /// a list of delivery items.
    /// </summary>
    internal interface IDeliveredItemResponseMapper
    {
        /// <summary>
        /// Returns a sequence, so one user response can yield zero or several delivered entries.
        /// </summary>
        IEnumerable<DeliveredItemResponse> Map(IItemResponse userResponse);
    }
}
