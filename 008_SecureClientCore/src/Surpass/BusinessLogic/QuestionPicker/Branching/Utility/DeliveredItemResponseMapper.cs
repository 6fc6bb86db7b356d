using System.Collections.Generic;
using System.Linq;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;
using Surpass.Common.Model.UserResponses.Interfaces;
using Surpass.Common.Model.ItemResponses.Page;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Utility
{
	/// <summary>
	/// Maps an <see cref="IItemResponse"/> into a collection of <see cref="DeliveredItemResponse"/>.
	/// </summary>
	internal class DeliveredItemResponseMapper: IDeliveredItemResponseMapper
	{
		/// <summary>
		/// Maps an <see cref="IItemResponse"/> into a collection of <see cref="DeliveredItemResponse"/>.
		/// </summary>
		/// <param name="itemResponse">Item responses.</param>
		/// <returns>Collection of mapped responses.</returns>
		public IEnumerable<DeliveredItemResponse> Map(IItemResponse itemResponse)
		{
			List<DeliveredItemResponse> deliveredResponse = new List<DeliveredItemResponse>();

			// A null response or a null ItemResponses collection gives an empty list, never null.
			IEnumerable<DeliveredItemResponse> responses = itemResponse?.ItemResponses?.Select(map);

			if (responses != null)
			{
				deliveredResponse.AddRange(responses.Where(x => x != null));
			}

			return deliveredResponse;
		}

		/// <summary>
		/// Maps an <see cref="ResponsePageModel"/> into an instance of <see cref="DeliveredItemResponse"/>.
		/// </summary>
		/// <param name="response">The response to map</param>
		private DeliveredItemResponse map(ResponsePageModel response)
		{
			string itemId = response.Id;
			// Only the first scene is examined. Later scenes do not contribute to the response.
			var itemScene = response.Scenes.FirstOrDefault();
			// Stays empty when nothing is selected. This differs from a missing item, which the
			// condition treats as NoResponse.
			string selectedChars = string.Empty;

			if (itemScene?.Components != null)
			{
				var itemResponsesComponent = itemScene.Components.FirstOrDefault(c => c.Type == Framework.Constants.Constants.ComponentItemResponses);

				if (itemResponsesComponent != null)
				{
					// Only selected MCQ items contribute, concatenated in component order.
					// Selecting B then D gives "BD", and the condition sorts this before
					// comparing.
					itemResponsesComponent.Items.OfType<Common.Model.ItemResponses.Page.Components.Item.ResponseMcqItemModel>().ToList().ForEach(cx =>
					{
						if (cx.Selected)
						{
							selectedChars += cx.AssociatedCharacter;
						}
					});
				}
			}

			return new DeliveredItemResponse()
			{
				ItemId = itemId,
				Response = selectedChars
			};
		}
	}
}
