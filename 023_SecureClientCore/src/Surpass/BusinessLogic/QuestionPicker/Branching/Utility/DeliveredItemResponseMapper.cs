/*
 * Turns recorded page responses into a flat list of DeliveredItemResponse records, one per page,
 * each pairing the page id with the characters of the options selected in that page's
 * multiple-choice component. A null response object or a null page collection gives an empty list,
 * never null.
 */
using System.Collections.Generic;
using System.Linq;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Model.ItemResponses.Page.Components;
using Surpass.Common.Model.ItemResponses.Page.Components.Item;
using Surpass.Common.Model.UserResponses.Interfaces;
using static Surpass.BusinessLogic.QuestionPicker.Framework.Enums.EComponentResponseType;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Utility
{
    internal class DeliveredItemResponseMapper : IDeliveredItemResponseMapper
    {
        public IEnumerable<DeliveredItemResponse> Map(IItemResponse itemResponses)
        {
            var deliveredItemResponses = new List<DeliveredItemResponse>();

            var responsePages = itemResponses?.ItemResponses;
            // The Select is lazy and only runs when AddRange enumerates it below, so that is where
            // each page is actually mapped.
            var mappedDeliveredItemResponses = (responsePages != null) ? itemResponses.ItemResponses.Select(page =>
            {
                string itemId = page.Id;
                var selectedChars = string.Empty;

                // Only the first scene of a page is read; any later scenes are ignored.
                var responseScene = page.Scenes.FirstOrDefault();
                if (responseScene?.Components != null)
                {
                    // Components are matched on the enum name of MCQ, and only the first matching
                    // component on the page counts.
                    var responseComponentModel = responseScene.Components
                        .FirstOrDefault(cm => cm.Type == MCQ.ToString());

                    if (responseComponentModel != null)
                    {
                        responseComponentModel.Items
                            .OfType<ResponseMcqItemModel>()
                            .ToList()
                            .ForEach(responseMcqItem =>
                            {
                                // Selected options are appended in item order: options A, B and C
                                // with A and C selected give "AC". A page with nothing selected,
                                // or with no MCQ component, keeps an empty string.
                                if (responseMcqItem.Selected)
                                {
                                    selectedChars += responseMcqItem.AssociatedCharacter;
                                }
                            });
                    }
                }

                return new DeliveredItemResponse()
                {
                    ItemId = itemId,
                    Response = selectedChars
                };
            }) : null;

            if (mappedDeliveredItemResponses != null)
            {
                deliveredItemResponses.AddRange(mappedDeliveredItemResponses.Where(lm => lm != null));
            }

            return deliveredItemResponses;
        }
    }
}
