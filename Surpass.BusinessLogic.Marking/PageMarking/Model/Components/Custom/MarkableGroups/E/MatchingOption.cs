/*
 * Parses one side of a matching item's box: the right option numbers that count as correct and,
 * when given, a weight for each. The constructor reads them from named v children whose names end
 * in left or right, and the two Get methods score a candidate's chosen numbers against them.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Surpass.BusinessLogic.Marking.Exceptions;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Custom.MarkableGroups.E
{
    internal class MatchingOption
    {
        private readonly string _prefix;

        public int[] CorrectOptionNumbers { get; }

        public int[] AnswerWeights { get; }

        public bool IsWeighted => AnswerWeights != null;

        public MatchingOption(XElement xElement, bool isRightOption = false)
        {
            _prefix = isRightOption ? " right" : " left";
            // The prefix carries its leading space, so names such as 'Correct answers left' are
            // matched; a missing value throws, while an empty one means no correct answers.
            var boxAnswers = xElement.XPathSelectElement($"v[@nam='Correct answers{_prefix}']")?.Value;
            if (boxAnswers == null)
            {
                throw new MarkingStructureXmlException("Failed to parse answers");
            }

            CorrectOptionNumbers = string.Empty == boxAnswers
                ? new int[0]
                : boxAnswers.Split(',').Select(s => Convert.ToInt32(s.Trim())).ToArray();

            var weightedMarks = xElement.XPathSelectElement($"v[@nam='Weighted marking{_prefix}']")?.Value;

            if (weightedMarks != null)
            {
                // An empty weight string gives a zero weight per correct answer; empty entries in
                // a list count as 0, so '2,,1' gives [2, 0, 1].
                AnswerWeights = string.Empty == weightedMarks
                    ? new int[CorrectOptionNumbers.Length]
                    : weightedMarks.Split(',')
                    .Select(s => s == string.Empty ? 0 : Convert.ToInt32(s.Trim()))
                    .ToArray();
            }

            if (AnswerWeights != null && CorrectOptionNumbers.Length != AnswerWeights.Length)
            {
                throw new MarkingStructureXmlException("Count of answers does not match with count of answer weights");
            }
        }

        public int GetCorrectAnswersCount(int[] answers)
        {
            var count = 0;

            foreach (var answer in answers)
            {
                if (CorrectOptionNumbers.Contains(answer))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Returns the highest weight among the chosen numbers rather than their sum: with correct
        /// [2, 4], weights [3, 1] and answers [4, 2], the result is 3; with no correct choices it
        /// is 0.
        /// </summary>
        public int GetAnswerWeight(int[] answers)
        {
            var count = 0;

            foreach (var answer in answers)
            {
                for (var position = 0; position < CorrectOptionNumbers.Length; position++)
                {
                    if (CorrectOptionNumbers[position] == answer && count < AnswerWeights[position])
                    {
                        count = AnswerWeights[position];
                    }
                }
            }

            return count;
        }
    }
}
