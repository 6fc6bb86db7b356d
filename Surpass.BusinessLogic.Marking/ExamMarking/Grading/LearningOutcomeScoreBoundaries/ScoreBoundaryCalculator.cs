/*
 * Turns a learning outcome's mark into a score-boundary name. The constructor splits the score
 * elements into a higher and a lower boundary set by their higherBoundarySet attribute. Each call
 * picks one set by the outcome's total mark, then takes the highest boundary the percentage
 * reaches, falling back to that set's minimum boundary.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using Surpass.BusinessLogic.Marking.Exceptions;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.LearningOutcomeScoreBoundaries.Interfaces;
using Surpass.BusinessLogic.Marking.Utility;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.LearningOutcomeScoreBoundaries
{
    public class ScoreBoundaryCalculator : IScoreBoundaryCalculator
    {
        public bool ShowScoreBoundaries { get; }

        private readonly ScoreBoundaries m_scoreBoundariesHigher;
        private readonly ScoreBoundaries m_scoreBoundariesLower;
        private readonly int m_learningOutcomeMinimumTotalMarkForHigherBoundarySet;
        
        public ScoreBoundaryCalculator(XElement scoreBoundaries, int minTotalMarkForHigherBoundarySet)
        {
            try
            {
                ShowScoreBoundaries = scoreBoundaries.GetAttributeValue("showScoreBoundaryColumn", false);
                m_learningOutcomeMinimumTotalMarkForHigherBoundarySet = minTotalMarkForHigherBoundarySet;

                // Matches score elements at any depth; an element whose attribute is neither '1'
                // nor '0' falls in neither set.
                var scoreBoundariesHigher = scoreBoundaries.XPathSelectElements(@".//score[@higherBoundarySet='1']");
                m_scoreBoundariesHigher = new ScoreBoundaries(scoreBoundariesHigher);

                var scoreBoundariesLower = scoreBoundaries.XPathSelectElements(@".//score[@higherBoundarySet='0']");
                m_scoreBoundariesLower = new ScoreBoundaries(scoreBoundariesLower);
            }
            catch (Exception ex)
            {
                throw new MarkingScoreBoundaryCalculationException("Score Boundary calculation setup error: " + ex.Message);
            }
        }

        public string GetScoreForLearningOutcome(decimal learningOutcomeUsermark, decimal learningOutcomeTotalMark)
        {
            var grade = string.Empty;
            try
            {
                decimal percentage;
                try
                {
                    // Decimal division by a zero total throws, so a zero total mark gives an empty
                    // score instead of an exception.
                    percentage = (learningOutcomeUsermark / learningOutcomeTotalMark) * 100;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("{0}",ex.Message );
                    return grade;
                }

                // Select the score boundaries applicable to this learning outcome.
                var scoreBoundaries = (learningOutcomeTotalMark < m_learningOutcomeMinimumTotalMarkForHigherBoundarySet) ? m_scoreBoundariesLower : m_scoreBoundariesHigher;

                ScoreBoundary scoreBoundary = scoreBoundaries.MinimumScoreBoundary;
                
                // The loop does not stop early, so the last boundary reached wins, which is the
                // highest because the set was sorted when built. For example, 7 of 10 gives 70,
                // which with boundaries at 50 and 75 takes the 50 one. With no minimum boundary
                // and none reached, reading GradeName fails and is rethrown below.
                foreach (ScoreBoundary item in scoreBoundaries.Boundaries)
                {
                    if (percentage >= item.Boundary)
                    {
                        scoreBoundary = item;
                    }
                }
                grade = scoreBoundary.GradeName;
            }
            catch (Exception exception)
            {
                throw new MarkingScoreBoundaryCalculationException("Error retrieving score for learning outcome, " + exception.Message);
            }
            return grade;
        }
    }
}
