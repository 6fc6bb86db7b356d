/*
 * Builds a TestScoring summary from an exam structure XML and a scoring specification.
 * GetTestScoring first marks the sections chosen by section selectors. It then reads grade
 * boundaries and sections from the same XML and hands everything to a TestScoringProvider, whose
 * results fill the returned object. The selection step changes structureXml in place and runs
 * before the providers read it, so the caller's XML carries the selected attributes afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking.Providers;
using Surpass.BusinessLogic.Marking.ExamMarking.Rounding;
using Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Interfaces;
using Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Models;
using Surpass.Common.Model.Exams.ScaleScoring;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring
{
    /// <inheritDoc />
    public class TestScoringService: ITestScoringService
    {
        /// <inheritDoc />
        public TestScoring GetTestScoring(XElement structureXml, TestScoringSpecification specification)
        {
            SetSectionsSelected(structureXml);

            // set up data to be used for scoring
            var scaleScoreMappings = specification.ScaleScoreMappings ?? new List<ScaleScoreItem>();
            var scaleScoreType = specification.ScaleScoreType;
            var percentageRoundingDecimalPlaces = specification.PercentageRoundingDecimalPlaces;
            var gradeBoundaryProvider = new GradeBoundaryProvider(structureXml);
            var grades = gradeBoundaryProvider.GetOriginalGradeBoundaries();
            var sectionProvider = new SectionProvider(structureXml);
            var sections = sectionProvider.GetSections();
            var roundingProcess = new CustomRounding();
            var provider = new TestScoringProvider(
                scaleScores: scaleScoreMappings,
                scaleScoreType: scaleScoreType,
                grades: grades,
                sections: sections,
                structureXml:structureXml,
                defaultRoundingDecimalPlaces:percentageRoundingDecimalPlaces,
                roundingSettings: specification.RoundingSettings,
                customRounding: roundingProcess);

            // Min and Max are null when the exam's pass type is NoneExam, or is neither Mark nor
            // Percentage.
            return new TestScoring
            {
                ScaleScoreType = scaleScoreType,
                PassType = grades.ExamMarkingType,
                Grades = provider.GetGradeScaledScores(),
                Min = provider.GetMinRawScaledScore(),
                Max = provider.GetMaxRawScaledScore(),
                Sections = provider.GetSectionScoring(),
            };
        }

        /// <summary>
        /// Marks sections governed by a section selector as selected until the selector's required number of sections
        /// has been reached; any further sections of that selector are marked as not selected.
        /// </summary>
        private static void SetSectionsSelected(XElement structureXmlElement)
        {
            // With a null element, nothing is changed.
            if (structureXmlElement != null)
            {
                // Haven't bothered with try catch as this should all be fail fast for data issues/exam configuration issues

                var selectors = structureXmlElement.Descendants("SectionSelector");
                if( selectors.Any() )
                {
                    // Maps each selector id to the number of sections it may still select; a later
                    // selector with the same id overwrites the earlier count.
                    var sectionSelectorSelectionCounts = new Dictionary<int, int>();
                    foreach (var selector in selectors)
                    {
                        var selectorIDStr = (string)selector.Attribute("sectionSelectorID");
                        var requiredSectionsStr = (string)selector.Attribute("requiredSections");
                        int selectorID;
                        int requiredSections;
                        // A selector whose id or requiredSections is missing or not an integer is
                        // skipped, so its sections keep whatever selected value they already had.
                        if (!string.IsNullOrEmpty(selectorIDStr) && int.TryParse(selectorIDStr, out selectorID) && int.TryParse(requiredSectionsStr, out requiredSections))
                            sectionSelectorSelectionCounts[selectorID] = requiredSections;                
                    }

                    // If no selector parsed, no section is touched.
                    if (sectionSelectorSelectionCounts.Count > 0)
                    {
                        // Only sections under the root's first assessment child are considered, in
                        // document order, and that order decides which sections count as selected.
                        var sections = structureXmlElement.Element("assessment").Descendants("section");
                        if (sections != null)
                        {
                            foreach (var section in sections)
                            {
                                var selectorIDStr = (string)section.Attribute("sectionSelectorId");
                                int selectorID;
                                int selectionsRemaining;
                                if (!string.IsNullOrEmpty(selectorIDStr) && int.TryParse(selectorIDStr, out selectorID) && sectionSelectorSelectionCounts.TryGetValue(selectorID, out selectionsRemaining))
                                {
                                    // Worked example: with requiredSections 2 and three sections
                                    // for that selector, the first two get selected=1 and the
                                    // third gets selected=0; the count keeps falling below zero
                                    // for any further sections.
                                    section.SetAttributeValue("selected", selectionsRemaining > 0 ? 1 : 0);
                                    sectionSelectorSelectionCounts[selectorID] = selectionsRemaining - 1;
                                }                        
                            }
                        }
                    }   
                }          
            }
        }
    }
}
