/*
 * Computes per-learning-outcome results for a marked assessment and can turn the overall result
 * into a fail. Initialise stores the assessment element and collects item results that carry a
 * learning outcome and a positive total mark. It then builds LOItemResults from those items and
 * the outcome's boundaries. UpdateGrade, called afterwards, recomputes IsPass from the outcomes
 * that meet the threshold. On a fail it writes the fail grade and a zero pass value into both the
 * assessment element and ResultData, which must be set beforehand.
 */
using Surpass.Common.Model.Exams.Enums;
using Surpass.Common.Model.Exams.LOBoundaries;
using Surpass.Common.Model.Utilities.Mathematics;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.Exceptions;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Parsers;
using Surpass.BusinessLogic.Marking.LearningOutcomes.Parsers;

namespace Surpass.BusinessLogic.Marking.ExamMarking.LearningOutcomes
{
    internal class LearningOutcomeManager : Interfaces.ILearningOutcomeManager
    {
        private XElement m_element;
        private List<LearningOutcomeItemResult> m_markedItemsListWithLo;
        private Common.Model.Exams.LOBoundaries.LearningOutcome m_learningOutcome;
        private EExamMarkingMethodolgy m_examMarkingMethodolgy;

        public XElement ResultFullData { get; private set; }

        public IEnumerable<LearningOutcomeItem> LOItemResults { get; private set; }

        public bool IsPass { get; private set; }

        public XDocument ResultData { get; set; }

        /// <summary>
        /// Initialise the Learning Outcomes
        /// </summary>
        /// <param name="markingMethodolgy"></param>
        /// <param name="lo"></param>
        /// <param name="document"></param>
        /// <param name="ignoredItemList"></param>
        public void Initialise(EExamMarkingMethodolgy markingMethodolgy, Common.Model.Exams.LOBoundaries.LearningOutcome lo, XDocument document, XDocument ignoredItemList = null, int percentageRoundingDecimalPlaces = 3)
        {
            if (document == null)
            {
                throw new LearningOutcomeManagerException("Parameter can't be null", new ArgumentException());
            }

            // Takes the first assessment element at any depth; if there is none, the element
            // overload below throws.
            var element = document.Descendants("assessment").FirstOrDefault();
            this.Initialise(markingMethodolgy, lo, element, ignoredItemList, percentageRoundingDecimalPlaces);

        }

        /// <summary>
        /// Initialise the Learning Outcomes
        /// </summary>
        /// <param name="markingMethodolgy"></param>
        /// <param name="lo"></param>
        /// <param name="element"></param>
        /// <param name="ignoredItemList"></param>
        public void Initialise(EExamMarkingMethodolgy markingMethodolgy, Common.Model.Exams.LOBoundaries.LearningOutcome lo, XElement element, XDocument ignoredItemList = null, int percentageRoundingDecimalPlaces = 3)
        {
            if (element == null)
            {
                throw new LearningOutcomeManagerException("Parameter can't be null", new ArgumentException());
            }

            // These are set even when the learning outcome is null, so ResultFullData is available
            // after any call that gets this far.
            ResultFullData = element;
            m_learningOutcome = lo;
            m_examMarkingMethodolgy = markingMethodolgy;

            //If the learning outcome is null the LO controls shouldn't be displayed
            if (m_learningOutcome == null)
            {
                // Returning here leaves the item list and LOItemResults unset.
                return;
            }

            m_markedItemsListWithLo = new List<LearningOutcomeItemResult>();

            //itemsWithLO for this section can be 0 - 0s are ignored. 
            //Those results are IGNORED in learoing outcome feedback ONLY. 
            //The 0-mark items ARE calculated normally in the total exam results.
            element.Descendants("section").Descendants("item").ToList().ForEach(item => {

                //Retrieve marked item results...
                var learningOutcomesItemResultParser = new LearningOutcomeItemResultDataParser(ignoredItemList);
                var response = learningOutcomesItemResultParser.ParseXElement(item);
                if (response != null)
                {
                    // Dropping zero-total items keeps every outcome's summed total above zero,
                    // which the percentage division later relies on.
                    this.m_markedItemsListWithLo.AddRange(response.Where(x => x.TotalMark > 0));
                }
            });

            buildLearningOutcomesResultsModel(percentageRoundingDecimalPlaces);
        }


        public void UpdateGrade(XElement gradeBoundaryData, bool originalPassValue)
        {
            // The boundaries are parsed before any early return, so malformed boundary XML throws
            // even when no grade change follows.
            var parser = new GradeBoundariesParser(new GradeBoundaryParser());
            var gradeBoundary = parser.ParseXElement(gradeBoundaryData);

            this.IsPass = originalPassValue;

            // Requires Initialise to have run with a non-null learning outcome, because its
            // boundaries are read here. Otherwise IsPass becomes true only if every outcome
            // meeting its threshold passes; outcomes below the threshold are ignored.
            if (m_learningOutcome.LearningOutcomeBoundaries == null || this.LOItemResults == null || this.LOItemResults.All(d => d == null))
            {
                return;
            }
            else if (this.LOItemResults.Any(x => x != null && x.IsLOMetThreshold))
            {
                //set the overall IsPass because the result Manager has computed its overall as always true
                this.IsPass = this.LOItemResults.Where(x => x != null && x.IsLOMetThreshold).All(y => y.IsPass);
            }
            else
            {
                // When no outcome meets its threshold, the passed-in value stands.
                return;
            }

            // A pass leaves the documents untouched; only a fail rewrites grades.
            if (this.IsPass)
            {
                return;
            }

            // ResultData must be set, and XDocument.Element looks only at the root, so the root
            // must be the exam element.
            var examElement = ResultData.Element("exam");

            if (examElement == null)
            {
                throw new LearningOutcomeManagerException("result data can not be null", new DataException());
            }

            // The grade and passValue attributes must already exist on both the first assessment
            // element and the exam element, since SetValue is called on them directly.
            ResultFullData.DescendantsAndSelf("assessment").First().Attribute("grade").SetValue(gradeBoundary.FailGradeBoundary.GradeName);
            examElement.Attribute("grade").SetValue(gradeBoundary.FailGradeBoundary.GradeName);
            ResultFullData.DescendantsAndSelf("assessment").First().Attribute("passValue").SetValue("0");
            examElement.Attribute("passValue").SetValue("0");

            // originalGrade is overwritten only for standard marking; other methodologies keep
            // their value.
            if (m_examMarkingMethodolgy != EExamMarkingMethodolgy.StandardMarking)
            {
                return;
            }

            ResultFullData.DescendantsAndSelf("assessment").First().Attribute("originalGrade").SetValue(gradeBoundary.FailGradeBoundary.GradeName);
            examElement.Attribute("originalGrade").SetValue(gradeBoundary.FailGradeBoundary.GradeName);
        }

        /// <summary>
        /// create result set for learning outcome with threshold and boundary
        /// </summary>
        private void buildLearningOutcomesResultsModel(int percentageRoundingDecimalPlaces)
        {
            var loThreshold = m_learningOutcome.LOThreshold;
            var loBoundaries = m_learningOutcome.LearningOutcomeBoundaries;
            // With no usable items or no boundaries, LOItemResults is left unchanged.
            if (!m_markedItemsListWithLo.Any() || loBoundaries == null || !loBoundaries.Any())
            {
                return;
            }

            // Items are grouped by exact outcome name, while boundary names match trimmed and
            // case-insensitively. The chosen boundary is the first non-default match, else the
            // first match, else the first default boundary; with none at all the outcome yields a
            // null entry. A marker's mark replaces the calculated mark when present.
            var loResults = from x in m_markedItemsListWithLo.GroupBy(x => x.LOName)
                            let loUserMark = x.Sum(y => y.MarkerUserMark != null ? y.MarkerUserMark.Value : y.CalculatedUserMark)
                            let loTotalmarks = x.Sum(y => y.TotalMark)
                            let loBoundary = loBoundaries.Where(y => x.Any(z => y.LOName.Trim().ToLower() == z.LOName.Trim().ToLower())).Select(y => y)
                            let loBoundaryNonDefault = !loBoundary.Any() ? loBoundaries.Where(y => y.Default).Select(y => y).FirstOrDefault() : loBoundary.Any(y => !y.Default) ? loBoundary.Where(y => !y.Default).Select(y => y).FirstOrDefault() : loBoundary.Select(y => y).FirstOrDefault()
                            let loItem = x.FirstOrDefault()
                            select loBoundaryNonDefault == null ? null : new LearningOutcomeItem
                            {
                                LOBoundaryID = loBoundaryNonDefault.Id,
                                LOName = loItem.LOName,
                                Mark = loUserMark,
                                Percentage = SurpassMath.Round((loUserMark / loTotalmarks) * 100, percentageRoundingDecimalPlaces, MidpointRounding.AwayFromZero),
                                TotalMarks = loTotalmarks,
                                IsLOMetThreshold = loTotalmarks >= loThreshold,
                                IsPass = SurpassMath.Round((loUserMark / loTotalmarks) * 100, percentageRoundingDecimalPlaces, MidpointRounding.AwayFromZero) >= loBoundaryNonDefault.Value
                            };

            // The query is deferred, so each enumeration of LOItemResults regroups the items and
            // creates new result objects. Percentage and IsPass use the same rounded figure, so
            // the stored percentage and the pass decision agree.
            this.LOItemResults = loResults;
        }

    }
}
