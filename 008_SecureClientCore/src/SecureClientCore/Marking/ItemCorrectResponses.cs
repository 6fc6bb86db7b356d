/*
 * Holds the correct-response data used to mark one item; IsCaseSensitive is a string, not a bool.
 */
namespace SecureClientCore.Marking
{
    internal class ItemCorrectResponses
    {
        public string AsCCharacters { get; set; }
        public bool IsWeighted { get; set; }
        public string DragAndDropAns { get; set; }
        public string TextAns { get; set; }
        public bool IsCombinationMark { get; set; }
        public string IsCaseSensitive { get; set; }
    }
}
