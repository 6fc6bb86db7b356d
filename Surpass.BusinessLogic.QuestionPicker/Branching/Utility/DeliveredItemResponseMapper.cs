/*
 * Turns each delivered page into an item id and a response string built from the associated
 * characters of the selected options. Only the first Mcq component of the first scene is read, and
 * branching conditions compare against these strings.
 */
using System.Collections.Generic;
using System.Linq;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Model.ItemResponses.Page;
using Surpass.Common.Model.ItemResponses.Page.Components;
using Surpass.Common.Model.ItemResponses.Page.Components.Item;
using Surpass.Common.Model.ItemResponses.Page.Scene;
using Surpass.Common.Model.UserResponses.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Utility
{
  internal class DeliveredItemResponseMapper : IDeliveredItemResponseMapper
  {
    public IEnumerable<DeliveredItemResponse> Map(IItemResponse respondedItems)
    {
      var mapped = new List<DeliveredItemResponse>();
      if (respondedItems?.ItemResponses != null)
      {
        var mapping = respondedItems.ItemResponses.Select(map);
        mapped.AddRange(mapping.Where(x => x != null));
      }
      return mapped;
    }

    private DeliveredItemResponse map(ResponsePageModel pageModel)
    {
      var itemId = pageModel.Id;
      string selectedChars = string.Empty;
      var scene = pageModel.Scenes.FirstOrDefault();
      
        if (scene != null && scene.Components != null)
        {
        var mcqComponent = scene.Components.FirstOrDefault(c => c.Type == EScSchemaComponentType.Mcq);
        if (mcqComponent != null)
        {
          mcqComponent.Items.OfType<ResponseMcqItemModel>().ToList().ForEach(item =>
          {
            if (item.Selected)
            {
              // Letters join in option order, so selecting A and C from A, B, C gives AC;
              // GetResponseCondition sorts both sides, so this order has no effect.
              selectedChars += item.AssociatedCharacter;
            }
          });
        }
      }

      // A page with no scene, no Mcq component or no selection yields an empty response, unlike
      // the NoResponse text used for items that are absent entirely.
      return new DeliveredItemResponse {ItemId = itemId, Response = selectedChars};
    }
  }
}
