/*
 * Marks an extended matching question, where a candidate links each left option to right option
 * numbers under a match type that limits how often each side may be used. The constructor parses
 * the left options, counts the right ones, keeps both sides' texts and resolves the match type
 * from the item XML. InjectCandidateResponse parses and validates the answer string and only then
 * stores it, so Mark, Attempted, Serialise and FillModel all read the last accepted response. Mark
 * chooses weighted or unweighted scoring from the first left option and divides the candidate's
 * score by a maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using Surpass.BusinessLogic.Marking.Exceptions;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Custom.MarkableGroups.E;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal;
using Surpass.BusinessLogic.Marking.Results;
using Surpass.BusinessLogic.Marking.Results.Model;
using Surpass.BusinessLogic.Marking.Utility;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Custom.MarkableGroups.ExtendedMatching
{
    internal class ExtendedMatchingMarkableGroup : MarkableGroup
    {
        public ExtendedMatchingMarkableGroup(XElement componentXml) : base(componentXml)
        {
            // Each Left box element becomes a MatchingOption; the right boxes are parsed only to
            // be counted, which still throws if one lacks its correct answers value.
            _leftGroupOptions = componentXml.XPathSelectElements("Extension/v[@nam='Left box']").Select(o => new MatchingOption(o)).ToArray();
            _rightGroupOptionsCount = componentXml.XPathSelectElements("Extension/v[@nam='Right box']").Select(o => new MatchingOption(o, true)).Count();
            // Left and right texts are kept in document order and later become the 0-based LeftBox
            // and RightBox items of the result model.
            _leftBox = componentXml.XPathSelectElements("Extension/v[@nam='Left box']").Descendants("v").Where(x => x.Attribute("nam").Value == "Text left").Select(o => o.Value).ToArray();
            _rightBox = componentXml.XPathSelectElements("Extension/v[@nam='Right box']").Descendants("v").Where(x => x.Attribute("nam").Value == "Text right").Select(o => o.Value).ToArray();
            MatchType = GetMatchingTypeFromComponentXml(componentXml);
        }

        public MatchType MatchType { get;}

        private readonly MatchingOption[] _leftGroupOptions;
        /// <summary>
        /// Null until a response is accepted; index i holds the right option numbers the candidate
        /// linked to left option i.
        /// </summary>
        private int[][] _answersPerLeftOption;
        private int _rightGroupOptionsCount;

        private string[] _leftBox;

        private string[] _rightBox;

        private static MatchType GetMatchingTypeFromComponentXml(XElement componentXml)
        {
            var matchingTypeString = componentXml.XPathSelectElement("Extension/v[@nam='MatchType']")?.Value;
            if (matchingTypeString == null)
            {
                throw new MarkingStructureXmlException("No matching type presented for match group");
            }

            // The match type is found by comparing each enum value's description with the XML
            // text; SingleOrDefault over nullable values yields null when none matches.
            var matchingType = Enum.GetValues(typeof(MatchType)).Cast<MatchType?>()
                .SingleOrDefault(t => t.Value.ToDescription() == matchingTypeString);

            if (!matchingType.HasValue)
            {
                throw new MarkingStructureXmlException("Match type is not supported");
            }

            return matchingType.Value;
        }

        public override XElement Serialise()
        {
            var iXe = new XElement("i");
            iXe.Add(new XAttribute("id", Id));
            var aXe = new XElement("answers") {Value = SerializeAnswers()};
            iXe.Add(aXe);

            return iXe;
        }

        private string SerializeAnswers()
        {
            // With no accepted response the answers element is left empty.
            if (_answersPerLeftOption == null)
            {
                return "";
            }
            var userAnswersStringBuilder = new StringBuilder();

            // Left options are separated by '¬' and numbers within one option by commas, so [[1,
            // 3], [], [2]] becomes '1,3¬¬2'.
            for (var i = 0; i < _leftGroupOptions.Length; i++)
            {
                if (i > 0)
                {
                    userAnswersStringBuilder.Append('¬');
                }

                userAnswersStringBuilder.Append(string.Join(",", _answersPerLeftOption[i]));
            }

            return userAnswersStringBuilder.ToString();
        }

        /// <summary>
        /// Attempted only when at least one left option has a linked right option.
        /// </summary>
        public override bool Attempted => _answersPerLeftOption?.Any(a => a.Length > 0) ?? false;

        public override decimal Mark()
        {
            // Items set as not marked score 0 regardless of the response; otherwise the first left
            // option's weights decide the scoring for the whole group.
            if (MarkingMethod == EMarkingMethod.NotMarked) return decimal.Zero;

            return _leftGroupOptions[0].IsWeighted? MarkWeighted() : MarkNotWeighted();
        }

        private decimal MarkNotWeighted()
        {
            if (_answersPerLeftOption == null)
                return decimal.Zero;

            var maxPossibleScore = 0m;
            var candidateScore = 0m;

            // Each correct link earns one point out of the total count of correct links, and wrong
            // links cost nothing: correct [[1, 2], [3]] with answers [[1], [3]] scores 2 / 3.
            for (var i = 0; i < _answersPerLeftOption.Length; i++)
            {
                maxPossibleScore += _leftGroupOptions[i].CorrectOptionNumbers.Length;
                candidateScore += _leftGroupOptions[i].GetCorrectAnswersCount(_answersPerLeftOption[i]);
            }

            return maxPossibleScore == decimal.Zero ? decimal.Zero : candidateScore / maxPossibleScore;
        }

        private decimal MarkWeighted()
        {
            if (_answersPerLeftOption == null)
                return decimal.Zero;

            var candidateScore = 0m;
            var maxPossibleScore = CalculateMaxPossibeMark();

            // Each left option adds only its best matched weight, and the sum is divided by the
            // largest total CalculateMaxPossibeMark finds; a maximum of 0 gives a mark of 0.
            for (var i = 0; i < _answersPerLeftOption.Length; i++)
            {
                candidateScore += _leftGroupOptions[i].GetAnswerWeight(_answersPerLeftOption[i]);
            }
            return maxPossibleScore == decimal.Zero ? decimal.Zero : candidateScore / maxPossibleScore;
        }

        /// <summary>
        /// Lists every weighted correct pair as a MatchingBoxMatch keyed by left option index, then
        /// starts a greedy chain from each pair and keeps the largest chain total, or 0 when no
        /// correct pairs exist.
        /// </summary>
        private decimal CalculateMaxPossibeMark()
        {
            var matchingBoxMatches = new List<MatchingBoxMatch>();
            var dynamicLeftBoxId = 0;
            Array.ForEach(_leftGroupOptions, (leftBox =>
            {
                var answerPosition = 0;
                while (answerPosition < leftBox.CorrectOptionNumbers.Length)
                {
                    matchingBoxMatches.Add(new MatchingBoxMatch
                    {
                        LeftBoxId = dynamicLeftBoxId,
                        RightBoxId = leftBox.CorrectOptionNumbers[answerPosition],
                        Weight = leftBox.AnswerWeights[answerPosition]
                    });
                    answerPosition++;
                }

                dynamicLeftBoxId++;
            }));
            return Convert.ToDecimal(matchingBoxMatches.Count > 0 ? matchingBoxMatches.Max((MatchingBoxMatch matchingBoxMatch) => MaxPossibeMark(matchingBoxMatch, matchingBoxMatches)) : 0);
        }

        /// <summary>
        /// Adds to this pair's weight the result of recursing on the heaviest remaining pair, after
        /// dropping pairs on an already used left option, pairs with zero or negative weight and,
        /// for One2One and One2Many, pairs reusing the same right option. For pairs (L0, R1, 3),
        /// (L0, R2, 1) and (L1, R1, 2), One2One gives at most 3, while Many2One lets (L0, R1, 3)
        /// chain to (L1, R1, 2) for 5.
        /// </summary>
        private int MaxPossibeMark(MatchingBoxMatch matchingBoxMatch, List<MatchingBoxMatch> matchingBoxMatches)
        {
            var rightOptionsSingleMatch = MatchType == MatchType.One2One || MatchType == MatchType.One2Many;
            var matchingBoxMatchesFiltered = matchingBoxMatches.Where((fx) =>  fx.LeftBoxId != matchingBoxMatch.LeftBoxId && (!rightOptionsSingleMatch || fx.RightBoxId != matchingBoxMatch.RightBoxId) && fx.Weight > 0).OrderByDescending((fx) => fx.Weight).ToList();
            return matchingBoxMatchesFiltered.Count > 0 ? matchingBoxMatch.Weight + this.MaxPossibeMark(matchingBoxMatchesFiltered.First(), matchingBoxMatchesFiltered) : matchingBoxMatch.Weight;
        }

        public override void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            if (candidateXmlDoc == null)
                return;

            // Both the lower-case answers and capitalised Answers element names are accepted; a
            // null document or missing element leaves any earlier response unchanged.
            var answerString = candidateXmlDoc.XPathSelectElement("i/answers")?.Value ?? candidateXmlDoc.XPathSelectElement("i/Answers")?.Value;
            if (answerString == null)
                return;

            var answersPerLeftOptions = answerString.Split('¬').Select(
                ConvertOptionNumbersStringToIntArray).ToArray();

            // Validation runs before assignment, so a rejected response throws without replacing
            // the stored answers.
            ValidateAnswers(answersPerLeftOptions, MatchType, _leftGroupOptions.Length, _rightGroupOptionsCount);

            _answersPerLeftOption = answersPerLeftOptions;
        }

        private static void ValidateAnswers(int[][] answersPerLeftOptions, MatchType matchType, int leftGroupOptionsCount, int rightGroupOptionsCount)
        {
            // The response must hold exactly one '¬'-separated entry per left option, empty
            // entries included.
            if (answersPerLeftOptions.Length != leftGroupOptionsCount)
            {
                throw new InvalidCandidateResponseException("Incorrect user interaction: Left options count does not match item");
            }

            ValidateMaxRightOptionNumber(answersPerLeftOptions, rightGroupOptionsCount);
            ValidateMatchesByMatchType(answersPerLeftOptions, matchType);
        }

        private static void ValidateMatchesByMatchType(int[][] answersPerLeftOptions, MatchType matchType)
        {
            // One2One checks both sides, Many2One limits each left option to one link, One2Many
            // limits each right option to one use, and any other match type gets no per-type
            // check.
            switch (matchType)
            {
                case MatchType.One2One:
                    ValidateLeftOptionsHasSingleMatches(answersPerLeftOptions);
                    ValidateRightOptionsHasSingleMatches(answersPerLeftOptions);
                    break;
                case MatchType.Many2One:
                    ValidateLeftOptionsHasSingleMatches(answersPerLeftOptions);
                    break;
                case MatchType.One2Many:
                    ValidateRightOptionsHasSingleMatches(answersPerLeftOptions);
                    break;
            }
        }

        private static void ValidateRightOptionsHasSingleMatches(int[][] answersPerLeftOptions)
        {
            var usedRightOptions = new HashSet<int>();
            // Right numbers from all left options are pooled, so [[1], [1]] is rejected while [[1,
            // 2], [3]] passes.
            foreach (var usedOption in answersPerLeftOptions.SelectMany(match => match))
            {
                // Returns false if option already exists
                if (!usedRightOptions.Add(usedOption))
                {
                    throw new InvalidCandidateResponseException(
                        "Incorrect user interaction: Right option can not have more than 1 match");
                }
            }
        }

        private static void ValidateLeftOptionsHasSingleMatches(int[][] answersPerLeftOptions)
        {
            foreach (var option in answersPerLeftOptions)
            {
                if (option.Length > 1)
                {
                    throw new InvalidCandidateResponseException(
                        "Incorrect user interaction: Left option can not have more than 1 match");
                }
            }
        }

        private static void ValidateMaxRightOptionNumber(int[][] answersPerLeftOptions, int rightGroupOptionsCount)
        {
            // Only an upper bound is checked: the largest right number seen must not exceed the
            // number of right options.
            var maxRightNumber = 0;
            foreach (var matchPairs in answersPerLeftOptions)
            {
                // Option not selected
                if (matchPairs.Length == 0)
                {
                    break;
                }

                var currentMaxRightNumber = matchPairs.Max(s => s);
                maxRightNumber = maxRightNumber < currentMaxRightNumber
                    ? currentMaxRightNumber
                    : maxRightNumber;
            }

            if (maxRightNumber > rightGroupOptionsCount)
            {
                throw new MarkingStructureXmlException("Incorrect user interaction: Right option number is out of range");
            }
        }

        private int[] ConvertOptionNumbersStringToIntArray(string optionNumbers)
        {
            // An empty or blank entry becomes an empty array; any other non-numeric text makes
            // Convert.ToInt32 throw a FormatException.
            var stringArray = optionNumbers.Trim().Split(',');
            return stringArray.Length == 1 && string.IsNullOrEmpty(stringArray[0])
                ? new int[] { }
                : stringArray.Select(s => Convert.ToInt32(s.Trim())).ToArray();
        }

        public override void ApplyRescoringRule(RescoringComponentRule rule)
        {
        }

        public override void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark)
        {
            model.ExtendedMatchingResultModels.Add(CreateExtendedMatchingResultModel(page.Id, mark, this, totalMark, EItemType.Question));
        }

        /// <summary>
        /// The result model records every candidate link and correct link as (left index, right
        /// number) pairs, the box texts, the weighting flag and the match type.
        /// </summary>
        private ExtendedMatchingResultModel CreateExtendedMatchingResultModel(string pageId, decimal userMark,
           ExtendedMatchingMarkableGroup item, decimal totalMark, EItemType type)
        {
            var model = new ExtendedMatchingResultModel();
            SetBaseModelSettings(pageId, userMark, item, model, totalMark, type);
            var optionMatches = new List<ExtendedMatchingOptionsMatch>();
            var correctMatch = new List<ExtendedMatchingCorrectMatch>();
            var leftItem = new List<ExtendedMatchingLeftItem>();
            var rightItem = new List<ExtendedMatchingRightItem>();
            if (_answersPerLeftOption != null)
            {
                for (int i = 0; i < _answersPerLeftOption.Length; ++i)
                {
                    if (_answersPerLeftOption[i].Length > 0)
                    {
                        // All with a lambda that always returns true visits every element, adding
                        // one entry per linked right number.
                        _answersPerLeftOption[i].All((r) =>
                        {
                            optionMatches.Add(new ExtendedMatchingOptionsMatch(i, r));
                            return true;
                        });
                    }
                }
            }

            if (_leftGroupOptions != null)
            {
                for (int i = 0; i < _leftGroupOptions.Length; ++i)
                {
                    if (_leftGroupOptions[i].CorrectOptionNumbers.Length > 0)
                    {
                        _leftGroupOptions[i].CorrectOptionNumbers.All((r) =>
                        {
                            correctMatch.Add(new ExtendedMatchingCorrectMatch(i, r));
                            return true;
                        });
                    }
                }
            }

            // As in Mark, the first left option decides whether the model is reported as weighted.
            model.WeightedMarking = _leftGroupOptions[0].IsWeighted;

            if (_leftBox != null)
            {
                leftItem.AddRange(_leftBox.Select((v, i) => new ExtendedMatchingLeftItem(i, v)));
            }

            if (_rightBox != null)
            {
                rightItem.AddRange(_rightBox.Select((v, i) => new ExtendedMatchingRightItem(i, v)));
            }
            model.LeftBox = leftItem;
            model.RightBox = rightItem;
            model.CorrectMatches = correctMatch;
            model.Matches = optionMatches;
            model.LinkingType = MatchType;
            return model;
        }

    }
}
