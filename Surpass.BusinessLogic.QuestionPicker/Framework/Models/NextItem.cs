/*
 * One item for the caller to deliver. For adaptive sections each field is copied from the engine's
 * item, with Id becoming ItemId.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    public class NextItem
    {
        public string ItemId { get; set; }

        public int Version { get; set; }

        public string Name { get; set; }

        public int MarkingType { get; set; }

        public int QuestionType { get; set; }

        public int ItemType { get; set; }

        public int TotalMark { get; set; }

        public string Language { get; set; }
    }
}
