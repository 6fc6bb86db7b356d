/*
 * Marks a gap-fill component made of several gaps and reports the result. The constructor reads
 * the component attributes and turns each "I" child into a GapFillItem, keeping the answer
 * collections it is given. After InjectCandidateResponse fills each item's text, Mark first lets
 * an attempted or hinted hint component decide the score. Otherwise it scores plain gaps and
 * collection-grouped gaps separately and averages them over the number of plain gaps plus
 * collections, writing each item's UserMark as it goes. FillModel then builds a short-answer,
 * numerical-entry or fallback result model from the page's item type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using Surpass.BusinessLogic.Marking.Exceptions;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal;
using Surpass.BusinessLogic.Marking.Results;
using Surpass.BusinessLogic.Marking.Results.Model;
using Surpass.BusinessLogic.Marking.Utility;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.GapFill
{
    internal class GapFill : MarkableComponent
    {
        public IList<GapFillItem> Items { get; set; }

        /// <summary>
        /// Rebuilt from SharedAnswerList at each Mark call; an entry is set to null once a gap
        /// matches it, so one shared answer credits at most one gap.
        /// </summary>
        private string[] TempAnswers { get; set; }

        /// <summary>
        /// Entries are separated by '~', and each entry may hold alternatives separated by '¬' (see
        /// checkForAnswer).
        /// </summary>
        public string SharedAnswerList { get; set; }

        /// <summary>
        /// Looked up by an item's CollectionId in MarkAnswerCollections; an id with no match makes
        /// marking throw.
        /// </summary>
        private List<CollectionItem> Collections { get; set; }

        public GapFill(XElement componentXml, List<CollectionItem> collections) : base(componentXml)
        {
            Items = new List<GapFillItem>();
            SharedAnswerList = componentXml.GetAttributeValue("shA", string.Empty);
            HintId = componentXml.GetAttributeValue("hId", string.Empty);
            HintedComponentId = componentXml.GetAttributeValue("hCt", string.Empty);
            // -1 stands for no "mAd" attribute.
            MarkAdjustment = componentXml.GetAttributeValue("mAd", -1m);
            foreach (XElement element in componentXml.Elements("I"))
            {
                this.Items.Add(new GapFillItem(element));
            }

            Collections = collections;
        }

        /// <summary>
        /// Calling Mark here runs marking again, so serialising also refreshes AnsweredCorrectly
        /// and every item's UserMark before the items are written.
        /// </summary>
        public override XElement Serialise()
        {
            XElement xElement = new XElement("c");
            xElement.Add(new XAttribute("id", Id));
            xElement.Add(new XAttribute("ua", SerialiseBool(Attempted)));
            xElement.Add(new XAttribute("um", Mark()));
            xElement.Add(new XAttribute("wei", Weight));
            foreach (var item in Items)
            {
                xElement.Add(item.Serialise());
            }

            return xElement;
        }

        public override decimal Mark()
        {
            var mark = -1m;
            // Each hint that was attempted or holds a hint answer overwrites the mark, so the last
            // such hint wins; for example, a hint mark of 1 with MarkAdjustment 0.5 returns 0.5
            // and sets AnsweredCorrectly.
            var hints = HintsComponents;

            foreach (var hint in hints)
            {
                if (!hint.Attempted && !hint.HasHintAnswer)
                    continue;

                var hintMark = hint.Mark();
                AnsweredCorrectly = hintMark == 1m;
                mark = hintMark * hint.MarkAdjustment;
            }

            // -1 means no hint qualified, so normal marking follows.
            if (mark != -1m)
                return mark;

            var result = 0.0m;

            // Returns before any item is marked, leaving AnsweredCorrectly and the item UserMarks
            // as they were.
            if (MarkingMethod == EMarkingMethod.NotMarked)
            {
                return 0m;
            }

            // Split afresh on every call so answers struck out by an earlier run are available
            // again.
            TempAnswers = SharedAnswerList.Split('~');

            var caseTotal = 0.0m;

            // Get Items that are part of an answer collection
            var basicItems = Items.Where(i => i.CollectionId == null).ToList();
            // Each collection id becomes one group, and each group counts as a single unit in
            // total.
            var collectionsDictionary = Items.Except(basicItems)
                .GroupBy(i => i.CollectionId)
                .ToDictionary(i => i.Key, i => i.ToList());

            var total = basicItems.Count + collectionsDictionary.Keys.Count;

            // Example: three plain gaps marked 1, 1 and 0 plus one collection scoring 0.5 give (2
            // + 0.5) / 4 = 0.625.
            result = (caseTotal + MarkIndividualAnswers(basicItems) + MarkAnswerCollections(collectionsDictionary)) /
                     total;

            // Under Absolute marking anything short of full marks drops to 0, so 0.625 becomes 0.
            if (result < 1 && MarkingMethod == EMarkingMethod.Absolute)
                result = 0;

            AnsweredCorrectly = result == 1m;
            return result;
        }

        /// <summary>
        /// Adds one score between 0 and 1 for each collection, chosen by the collection's Type.
        /// </summary>
        private decimal MarkAnswerCollections(Dictionary<string, List<GapFillItem>> collectionsDictionary)
        {
            var result = 0.0m;
            foreach (var kvp in collectionsDictionary)
            {
                var colId = kvp.Key;
                var items = kvp.Value;

                var col = Collections.FirstOrDefault(c => c.Id == colId);

                if (col == null)
                    throw new MarkingStructureXmlException("Incorrect colId in item xml");

                // All or nothing: every item in the group gets the same mark, 1 if any stored
                // combination matches the whole group.
                if (col.Type == "Combination")
                {
                    decimal currentResult = 0.0m;
                    if (col.Combinations.Any(c => c.IsMatch(items)))
                        currentResult = 1m;

                    items.ForEach(i => i.UserMark = currentResult);
                    result += currentResult;
                }

                // candidate answers marked in order of occurrence
                else if (col.Type == "Shared")
                {
                    // Matched answers are removed from this new list, so each answer can be used
                    // by only one gap within the collection.
                    var answers = col.Answers.ToList();

                    foreach (var itm in items)
                    {
                        // Gaps take answers in item order, so an earlier gap claims an answer
                        // first; answers {A, B} with responses "A", "A" give 1 to the first gap
                        // only.
                        var parsedAnswer = answers.FirstOrDefault(a => itm.CheckGapFillResponse(itm.CurrentText.Trim(), a.Value.Trim()) > 0);
                        if (parsedAnswer != null)
                        {
                            itm.UserMark = 1m;
                            answers.Remove(parsedAnswer);
                        }
                    }

                    // Fraction of the group's gaps with a positive mark, e.g. 1 of 2 gives 0.5.
                    result += (decimal)items.Count(i => i.UserMark > 0) / items.Count();
                }
                else
                {
                    throw new MarkingStructureXmlException("Unsuppoted collection item type");
                }
            }

            return result;
        }

        /// <summary>
        /// Blank or whitespace-only responses add nothing to the total.
        /// </summary>
        private decimal MarkIndividualAnswers(IList<GapFillItem> standard)
        {
            decimal result = 0.0m;

            foreach (var gapfill in standard)
            {
                var response = gapfill.CurrentText.Trim();
                var mark = 0.0m;

                if (response.Length > 0)
                {
                    mark = gapfill.Mark();
                    // Items here have no CollectionId, so -1 means the item has no answer list of
                    // its own and no formula, and it is checked against the shared answer list
                    // instead.
                    if (mark == -1m)
                    {
                        mark = checkGapFillTextAgainstAnswerArray(gapfill);
                    }

                    gapfill.UserMark = mark;

                    result += mark;
                }
            }

            return result;
        }

        /// <summary>
        /// Tries each '¬' alternative in the entry; the first match nulls the entry so later gaps
        /// cannot reuse it.
        /// </summary>
        private int checkForAnswer(GapFillItem model, int answerArrayIndex)
        {
            var userResponse = model.CurrentText;
            var answer = TempAnswers[answerArrayIndex];
            var answers = answer.Split('¬');
            foreach (var ans in answers)
            {
                if (checkGapFillResponse(model, userResponse, ans) == 1)
                {
                    TempAnswers[answerArrayIndex] = null;
                    return 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Scans shared entries in order, skipping consumed ones. With character-specific gaps and
        /// entries {"5", "7"}, a first response of "7" consumes entry 1, and a second "7" finds
        /// only "5" and scores 0.
        /// </summary>
        private decimal checkGapFillTextAgainstAnswerArray(GapFillItem item)
        {
            for (var i = 0; i < TempAnswers.Length; i++)
            {
                if (TempAnswers[i] != null)
                {
                    var isCorrect = checkForAnswer(item, i);
                    if (isCorrect > 0)
                    {
                        return isCorrect;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Deletes every occurrence of each listed character, e.g. "1,2$" with "$" becomes "1,2".
        /// </summary>
        private string removeCharacters(string aString, string someCharacters)
        {
            for (var i = 0; i < someCharacters.Length; i++)
            {
                var c = someCharacters[i];
                aString = aString.Replace(c.ToString(), "");
            }

            return aString;
        }

        /// <summary>
        /// Returns 1 only for a character-specific gap that is neither range nor formula, whose
        /// parsed response equals the parsed answer; range, formula and plain text gaps all come
        /// out as 0 here.
        /// </summary>
        private int checkGapFillResponse(GapFillItem model, string aUserResponse, string aCorrectAnswer)
        {
            if (aCorrectAnswer.Length == 0 && !model.IsRange && !model.IsFormula)
                return 0;

            var result = 0;

            if (model.IsRange || model.IsFormula || model.CharacterSpecific)
            {
                if (model.IgnoredCharacters.Length > 0)
                {
                    aUserResponse = removeCharacters(aUserResponse, model.IgnoredCharacters);
                    aCorrectAnswer = removeCharacters(aCorrectAnswer, model.IgnoredCharacters);
                }

                // Spaces and commas are dropped so "1,000" and "1 000" both read as 1000.
                aUserResponse = aUserResponse.Replace(" ", "");
                aUserResponse = aUserResponse.Replace(",", "");

                // Leading '0' characters are stripped while more than one character is left: "007"
                // becomes "7", "0" stays, and "0.5" becomes ".5", which still parses as 0.5.
                while ((aUserResponse.Length > 1) && (aUserResponse[0] == 48))
                {
                    aUserResponse = aUserResponse.Substring(1);
                }


                // Anything other than digits, '.' and '-' scores 0 before parsing, so "+5" or
                // "1e3" are rejected.
                if (!aUserResponse.All(l => char.IsDigit(l) || '.' == l || '-' == l))
                {
                    return 0;
                }

                if (!decimal.TryParse(aUserResponse, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out var userAnswer))
                {
                    return 0;
                }

                if (!model.IsRange)
                {
                    var decimalAnswer = 0.0m;

                    if (!model.IsFormula)
                    {
                        aCorrectAnswer = aCorrectAnswer.Replace(" ", "");
                        aCorrectAnswer = aCorrectAnswer.Replace(",", "");
                        // The stored answer, with spaces and commas removed, must parse as a
                        // number or marking throws.
                        decimalAnswer = decimal.Parse(aCorrectAnswer, System.Globalization.NumberStyles.Float);
                    }

                    // PART 3 - Number only

                    if (!model.IsFormula && userAnswer == decimalAnswer)
                        return 1;
                }

                return 0;
            }

            return result;
        }

        /// <summary>
        /// Each item gets the candidate "i" element with its own id; a missing element leaves that
        /// item's text empty.
        /// </summary>
        public override void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            foreach (var item in this.Items)
            {
                var elements = GetCorrespondingElementInCandidateXml(candidateXmlDoc, "i", "id", item.Id);
                item.InjectCandidateResponse(elements);
            }

            // HasHintAnswer lets this component count in another component's hint loop even when
            // nothing was typed.
            if (candidateXmlDoc.GetAttributeValue("isHint", 0) == 1)
            {
                HasHintAnswer = true;
            }
        }

        /// <summary>
        /// Length is not trimmed, so whitespace-only text counts as attempted, as do scanned
        /// responses and diagrams.
        /// </summary>
        public override bool Attempted
        {
            get
            {
                return
                    Items.Any(
                        item => item.CurrentText.Length > 0 || item.HasScannedResponse || item.HasDiagrams);
            }
        }

        public override void ApplyRescoringRule(RescoringComponentRule rule)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Item types other than short answer and numerical entry go to the unsupported-types
        /// model.
        /// </summary>
        public override void FillModel(ItemResultModel model, global::Surpass.BusinessLogic.Marking.PageMarking.Model.Page page, decimal mark, decimal totalMark)
        {
            var compType = page.FindItemType();

            switch (compType)
            {
                case global::Surpass.BusinessLogic.Marking.Results.Model.EItemTypeKey.ShortAnswer:
                    {
                        model.ShortAnswerModel.Add(CreateShortAnswerResultModel(page.Id, mark, this, totalMark,
                            EItemType.Question));
                        break;
                    }
                case global::Surpass.BusinessLogic.Marking.Results.Model.EItemTypeKey.NumericalEntry:
                    {
                        model.NumericalEntryModel.Add(CreateNumericalEntryResultModel(page.Id, mark, this,
                            totalMark, EItemType.Question));
                        break;
                    }
                default:
                    {
                        model.UnsupportedQuestionTypesModel.Add(CreateUnsupportedQuestionTypesResultModel(page.Id, mark,
                            this, totalMark));
                        break;
                    }
            }
        }

        /// <summary>
        /// Adds one option per gap, holding the raw response and its '¬'-split answers;
        /// IsCaseSensitive ends up as the last item's setting.
        /// </summary>
        private ShortAnswerQuestionResultModel CreateShortAnswerResultModel(string pageId, decimal userMark,
            GapFill item,
            decimal totalMark, EItemType type)
        {
            var result = new ShortAnswerQuestionResultModel();
            SetBaseModelSettings(pageId, userMark, item, result, totalMark, type);

            // OptionList is replaced with a new list only when there is at least one item.
            result.OptionList = item?.Items?.Count() > 0
                ? new List<global::Surpass.BusinessLogic.Marking.Results.Model.ShortAnswerCandidateResponseResultModel>()
                : result.OptionList;

            item.Items?.ToList().ForEach(itm =>
            {
                result.IsCaseSensitive = itm.CaseSensitive;
                result.OptionList.Add(new global::Surpass.BusinessLogic.Marking.Results.Model.ShortAnswerCandidateResponseResultModel
                {
                    UserAnswer = itm.CurrentText,
                    AnswerList = itm.AnswerList.Split('¬').ToList()
                });
            });
            return result;
        }

        public class GapFillItemComparer : IComparer<GapFillItem>
        {
            public int Compare(GapFillItem x, GapFillItem y)
            {
                return x.Id.CompareTo(y.Id);
            }
        }

        /// <summary>
        /// PartialMarks and the base settings are copied, then options are built as a range or as
        /// specific values.
        /// </summary>
        NumericalEntryQuestionResultModel CreateNumericalEntryResultModel(string pageId, decimal userMark, GapFill item, decimal totalMark, EItemType type)
        {
            var result = new NumericalEntryQuestionResultModel();

            SetBaseModelSettings(pageId, userMark, item, result, totalMark, type);
            result.PartialMarks = item.PartialMarks;

            // A range is reported only when there is exactly one gap and it is a range gap.
            if (item.Items.Count == 1 && item.Items[0].IsRange)
            {
                result.OptionList = item.Items.Select(option =>
                {
                    var min = "";
                    var max = "";

                    // For "5.5-10" the groups give Min 5.5 and Max 10; for "-3-4" they give -3 and
                    // 4.
                    var matches = Regex.Matches(item.Items[0].AnswerList, "([-]?[0-9]*\\.?[0-9]+)-([-]?[0-9]*\\.?[0-9]+)");

                    if (matches.Count != 1 && matches[0].Groups.Count != 3)
                        throw new MarkingStructureXmlException("Incorrect range in item xml");

                    min = matches[0].Groups[1].Value;
                    max = matches[0].Groups[2].Value;

                    return new NumericalEntryOptionRangeResultModel
                    {
                        Min = decimal.Parse(min),
                        Max = decimal.Parse(max),
                        UserAnswer = string.IsNullOrEmpty(option.CurrentText) ? "0" : option.CurrentText,
                        IsCommaSeparated = option.CommaSeparated
                    };
                }).ToList<NumericalEntryOptionBaseResultModel>();
            }
            else
            {
                // Otherwise each gap's AnswerList must parse as a single decimal, and an empty
                // response is reported as "0".
                result.OptionList = item.Items.Select(option =>
                {
                    return new NumericalEntryOptionSpecificResultModel
                    {
                        Value = decimal.Parse(option.AnswerList),
                        UserAnswer = string.IsNullOrEmpty(option.CurrentText) ? "0" : option.CurrentText,
                        IsCommaSeparated = option.CommaSeparated
                    };
                }).ToList<NumericalEntryOptionBaseResultModel>();
            }

            return result;
        }
    }
}
