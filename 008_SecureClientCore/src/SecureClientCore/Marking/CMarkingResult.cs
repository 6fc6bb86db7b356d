/*
 * Carries one item's marking outcome: item id and version, whether it was attempted, the mark
 * awarded and the marker entry.
 */
namespace SecureClientCore.Marking
{
    internal class CMarkingResult
    {
        public string ItemId { get; set; }
        public int ItemVersion { get; set; }
        public bool UserAttempted { get; set; }
        public decimal UserMark { get; set; }
        public string MarkerEntry { get; set; }
    }
}
