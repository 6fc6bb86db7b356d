/*
 * Result models for an extended matching question. The left and right boxes are numbered text
 * items, and both the matches and the correct matches are pairs of left and right option numbers.
 * The question also records the linking type and whether marking is weighted.
 */
using System.Collections.Generic;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Custom.MarkableGroups.ExtendedMatching;

namespace Surpass.BusinessLogic.Marking.Results.Model
{
    /// <summary>
    /// Has the same fields as ExtendedMatchingOptionsMatch, but the two types are distinct, so a
    /// sequence of one cannot be assigned where the other is declared.
    /// </summary>
    public class ExtendedMatchingCorrectMatch
    {
        public ExtendedMatchingCorrectMatch(int leftOptionNumber, int rightOptionNumber)
        {
            LeftOption = leftOptionNumber;
            RightOption = rightOptionNumber;
        }
        public int LeftOption { get; set; }
        public int RightOption { get; set; }
    }

    public class ExtendedMatchingLeftItem
    {
        public ExtendedMatchingLeftItem(int id, string text)
        {
            Id = id;
            Text = text;
        }
        public int Id { get; set; }
        public string Text { get; set; }
    }

    public class ExtendedMatchingOptionsMatch
    {
        public ExtendedMatchingOptionsMatch(int leftOptionNumber, int rightOptionNumber)
        {
            LeftOption = leftOptionNumber;
            RightOption = rightOptionNumber;
        }
        public int LeftOption { get; set; }
        public int RightOption { get; set; }
    }

    public class ExtendedMatchingResultModel : BaseResultModel
    {
        public bool WeightedMarking { get; set; }
        public MatchType LinkingType { get; set; }
        /// <summary>
        /// Declared as IEnumerable, so a lazily evaluated LINQ query assigned here is re-run each
        /// time it is enumerated.
        /// </summary>
        public IEnumerable<ExtendedMatchingOptionsMatch> Matches { get; set; }
        public IEnumerable<ExtendedMatchingLeftItem> LeftBox { get; set; }
        public IEnumerable<ExtendedMatchingRightItem> RightBox { get; set; }
        public IEnumerable<ExtendedMatchingCorrectMatch> CorrectMatches { get; set; }
    }

    /// <summary>
    /// Has the same shape as ExtendedMatchingLeftItem and is kept as a separate type for the right
    /// box.
    /// </summary>
    public class ExtendedMatchingRightItem
    {
        public ExtendedMatchingRightItem(int id, string text)
        {
            Id = id;
            Text = text;
        }
        public int Id { get; set; }
        public string Text { get; set; }
    }
}
