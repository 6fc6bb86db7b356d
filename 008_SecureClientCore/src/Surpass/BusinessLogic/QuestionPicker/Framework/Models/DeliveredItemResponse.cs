/*
 * Pairs an item ID with its response text; ToString renders them as "[ItemId] Response", for
 * example "[12] A".
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    internal class DeliveredItemResponse
    {
        public string ItemId { get; set; }
        public string Response { get; set; }

        public override string ToString()
        {
            return $"[{ItemId}] {Response}";
        }
    }
}
