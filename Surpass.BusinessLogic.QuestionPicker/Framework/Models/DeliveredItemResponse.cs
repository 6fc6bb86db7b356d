/*
 * An item id with its response text. For example, ItemId A1 and Response B format as
 * "DeliveredItemResponse { ItemId: A1, Response: B } " with a trailing space.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    internal class DeliveredItemResponse
    {
        public string ItemId { get; set; }

        public string Response { get; set; }

        public override string ToString() => $"DeliveredItemResponse {{ ItemId: {ItemId}, Response: {Response} }} ";
    }
}
