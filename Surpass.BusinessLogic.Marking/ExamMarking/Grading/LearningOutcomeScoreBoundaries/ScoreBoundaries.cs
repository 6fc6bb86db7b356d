using System.Collections.Generic;
using System.Xml.Linq;
using Surpass.Common.Model.Exams.Grading;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.LearningOutcomeScoreBoundaries
{
    /// <summary>
    /// Class wrapper to store the score boundaries together.
    /// </summary>
    internal class ScoreBoundaries
    {
        /// <summary>
        /// Gets the sorted score boundaries above the minimum score boundary
        /// </summary>
        public List<GradeBoundary> Boundaries { get; }

        public ScoreBoundary MinimumScoreBoundary { get; }

        /// <summary>
        /// Constructor for ScoreBoundaries
        /// </summary>
        /// <param name="scoreBoundaries"></param>
        public ScoreBoundaries(IEnumerable<XElement> scoreBoundaries)
        {
            // Splits the score elements into a minimum boundary marked "lt" and the rest, then
            // sorts the rest.
            Boundaries = new List<GradeBoundary>();
            foreach (var item in scoreBoundaries)
            {
                ScoreBoundary helper = new ScoreBoundary(item);
                if (helper.Modifier == "lt")
                {
                    // Stays null if no "lt" element exists; the last "lt" element overrides any
                    // earlier ones.
                    MinimumScoreBoundary = helper;
                }
                else
                {
                    Boundaries.Add(helper);
                }
            }
            // Sorting uses GradeBoundary's own ordering, which the ascending walk in the
            // calculator relies on.
            Boundaries.Sort();
        }
    }
}
