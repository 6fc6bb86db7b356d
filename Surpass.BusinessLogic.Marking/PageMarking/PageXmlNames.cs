/*
 * Holds the short XML names read from page and response markup, with nested classes for
 * collections, drag and drop, extended matching and select-from-a-list. Several names differ from
 * others only by letter case ("I"/"i", "id"/"ID", "Z"/"z"), and XML names are case-sensitive, so
 * each constant must match its exact element or attribute.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking
{
    internal static class PageXmlNames
    {
        public const string NumRequiredResponses = "numRequiredResponses";
        public const string MaxSelectedOptions = "maS";
        public const string Item = "I";
        public const string CombinationMarking = "M";
        public const string CombinationGroup = "CB";
        public const string Id = "id";
        public const string UserAttempted = "ua";
        public const string UserMark = "um";
        public const string Weight = "wei";
        public const string Component = "c";
        public const string ComponentItem = "i";
        public const string Option = "OPT";
        /// <summary>
        /// Combination marking uses three names: M for the marking, CB for a group, mk for its
        /// mark.
        /// </summary>
        public const string CombinationMark = "mk";

        // Static values
        public const string GroupType = "gTy";
        public const string Section = "s";
        public const string Type = "typ";
        public const string Subtype = "subtyp";
        public const string ID = "ID";
        public const string Zone = "Z";
        public const string Exclusive = "exclusive";

        /// <summary>
        /// Upper-case element names for collections, answers and combinations, with their own
        /// lower-case attribute names.
        /// </summary>
        public static class Collection
        {            
            public const string CollectionsName = "COLLECTIONS";
            public const string CollectionName = "COLLECTION";
            public const string AnswersName = "ANSWERS";
            public const string AnswerName = "ANSWER";
            public const string CombinationsName = "COMBINATIONS";
            public const string CombinationName = "COMBINATION";
            public const string ItemName = "ITM";

            // Static attribute names
            public const string ValueAttributeName = "value";
            public const string IdAttributeName = "id";
            public const string AnswerAttributeName = "ans";
            public const string TypeAttributeName = "type";
        }

        public static class DragAndDrop
        {
            public const string Zone = "z";
            public const string X = "x";
            public const string Y = "y";
            public const string ItemComment = "itemComment";
        }

        public static class ExtendedMatching
        {
            public const string LeftOptionBoxName = "Left box";
            public const string RightOptionBoxName = "Right box";
            public const string CorrectAnswers = "Correct answers";
            /// <summary>
            /// The leading space is part of each value.
            /// </summary>
            public const string LeftPrefix = " left";
            public const string RightPrefix = " right";
            public const string AnswersWeight = "Weighted marking";
            public const string MatchType = "MatchType";
            /// <summary>
            /// A char rather than a string, so multiple answers are split on this single character.
            /// </summary>
            public const char AnswersSeparator = '¬';
            public const string LeftText = "Text left";
            public const string RightText = "Text right";
        }

        /// <summary>
        /// Both answer-id attribute names ("ansId" and "sl") are held, so either spelling in the
        /// markup can be read.
        /// </summary>
        public static class SelectFromAList
        {
            public const string AnswerId = "ansId";
            public const string AnswerIdOld = "sl";
            public const string ListOption = "O";
            public const string IsCorrect = "cor";
        }
    }
}
