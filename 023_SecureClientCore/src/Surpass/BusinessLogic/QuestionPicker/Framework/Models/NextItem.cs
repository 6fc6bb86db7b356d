/*
 * Describes one item chosen next; AdaptiveAlgorithmController fills every field from the service's
 * next-item entries: id, version, name, type codes, total mark and language.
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
