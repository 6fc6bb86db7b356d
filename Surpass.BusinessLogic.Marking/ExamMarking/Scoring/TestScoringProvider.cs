/*
 * Produces the scoring summary of an exam structure: grade cut scores, the minimum and maximum
 * scores, and each section's cut and maximum. The constructor totals the exam's marks from the
 * structure XML and gets the rounding decimal places from the custom rounding object. It then
 * builds one BoundaryScoringProvider and one MinMaxProvider that share the grades' marking type,
 * the total mark, the scale score settings and the rounding. The public methods read only this
 * constructor state, so they can be called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking.Rounding;
using Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Models;
using Surpass.Common.Model.Exams.Grading;
using Surpass.Common.Model.Exams.Grading.Interfaces;
using Surpass.Common.Model.Exams.Rounding;
using Surpass.Common.Model.Exams.ScaleScoring;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring
{
    /// <summary>
    /// The scoring provider is responsible for the scoring of an exam and any related sections.
    /// It takes raw values and contextual information about an exam and provides scaled values as well as
    /// percentages where relevant.
    /// </summary>
    internal class TestScoringProvider
    {
        private readonly IGradeBoundaries _grades;
        private readonly List<Section> _sections;
        private readonly List<ScaleScoreItem> _scaleScores;
        private readonly ScaleScoreType _scaleScoreType;
        private readonly ExamMarkInfo _examMarkInfo;
        private readonly int _roundingDecimalPlaces;
        private readonly BoundaryScoringProvider _boundaryScoringProvider;
        private readonly MinMaxProvider _minMaxProvider;

        public TestScoringProvider(List<ScaleScoreItem> scaleScores,
                                   ScaleScoreType scaleScoreType,
                                   IGradeBoundaries grades,
                                   List<Section> sections,
                                   XElement structureXml,
                                   int defaultRoundingDecimalPlaces,
                                   RoundingSettings roundingSettings,
                                   ICustomRounding customRounding)
        {
            _scaleScores = scaleScores;
            _scaleScoreType = scaleScoreType;
            _grades = grades;
            _sections = sections;
            // Computed once here; the provider construction below reads its TotalMark, so this
            // assignment must stay ahead of it.
            _examMarkInfo = GetExamMarkInfo(structureXml);
            // The custom rounding object derives the decimal places from the settings and the
            // default; the boundary provider uses that one value for every conversion.
            _roundingDecimalPlaces = customRounding.SetCustomRoundingDecimalPlaces(roundingSettings, defaultRoundingDecimalPlaces);
            _boundaryScoringProvider = new BoundaryScoringProvider(
                passType: _grades.ExamMarkingType,
                totalMark: _examMarkInfo.TotalMark,
                scaleScoreType: _scaleScoreType,
                scaleScores: _scaleScores,
                roundingDecimalPlaces: _roundingDecimalPlaces);
            _minMaxProvider = new MinMaxProvider(
                passType: _grades.ExamMarkingType,
                scaleScoreType: _scaleScoreType,
                scaleScores: _scaleScores);
        }

        public List<GradeScore> GetGradeScaledScores()
        {
            // The fail boundary is added first, so it leads the result ahead of the sorted
            // boundaries.
            var gradesIncludingFail = new List<GradeBoundary>
            {
                _grades.FailGradeBoundary
            };
            gradesIncludingFail.AddRange(_grades.SortedGradeBoundaries);

            var gradeScores = new List<GradeScore>();
            foreach (var grade in gradesIncludingFail)
            {
                // Worked example: with Percentage marking, a boundary of 40 on a 50-mark exam
                // gives value 20 and percentage 40.
                var markAndPercentage = _boundaryScoringProvider.GetBoundaryScore(grade.Boundary);
                // Null unless the pass type and scale score type form a combination that the
                // boundary provider scales.
                var scoreScaled = _boundaryScoringProvider.GetScaledBoundary(grade.Boundary);

                gradeScores.Add(new GradeScore
                {
                    Value = markAndPercentage.Value,
                    Percentage = markAndPercentage.Percentage,
                    ScaledValue = scoreScaled,
                    Name = grade.GradeName,
                    IsLowest = grade == _grades.FailGradeBoundary
                });
            }

            return gradeScores;
        }

        /// <summary>
        /// Gets the minimum score achievable for the exam
        /// </summary>
        /// <returns></returns>
        public ScaledScore GetMinRawScaledScore()
        {
            // Uses zero mark and zero percent; the result is null for NoneExam.
            return _minMaxProvider.GetScaledScore(0, 0);
        }

        /// <summary>
        /// Gets the maximum score achievable for the exam
        /// </summary>
        /// <returns></returns>
        public ScaledScore GetMaxRawScaledScore()
        {
            // The full total mark counts as 100 percent.
            return _minMaxProvider.GetScaledScore(_examMarkInfo.TotalMark, 100);
        }

        /// <summary>
        /// Gets the scoring details of the sections
        /// </summary>
        /// <returns></returns>
        public List<SectionScoring> GetSectionScoring()
        {
            return _examMarkInfo.Sections
                .Select(x =>
                {
                    // Structure sections are paired with configured sections by id;
                    // SingleOrDefault throws if two sections share an id.
                    var section = _sections.SingleOrDefault(s => s.Id == x.Id);
                    // The section's own pass type and total mark replace the exam-level ones; a
                    // Mark-type section with PassValue 6 and TotalMark 20 gets cut value 6 and
                    // percentage 30.
                    var cut = _boundaryScoringProvider.GetBoundaryScore(section.PassValue, section.PassType, x.TotalMark);
                    var max = _minMaxProvider.GetScore(section.PassType, x.TotalMark, 100);

                    return new SectionScoring
                    {
                        Id = section.Id,
                        PassType = section.PassType,
                        Cut = cut,
                        Max = max
                    };
                })
                .OrderBy(s => s.Id)
                .ToList();
        }

        /// <summary>
        /// Computes exam mark information
        /// </summary>
        /// <param name="structureXml"></param>
        /// <returns></returns>
        internal ExamMarkInfo GetExamMarkInfo(XElement structureXml)
        {
            // A new ExamMarker with zeroed arguments and a minimal specification (an empty scale
            // score list and default IRT settings) is used only to total the structure's marks.
            var exm = new ExamMarker(0, 0, 0d, false);
            return exm.GetTotalMark(structureXml, null, null, new MarkingSpecification
            {
                ScaleScoreMappings = new List<ScaleScoreItem>(),
                IrtSettings = Grading.Irt.IrtSettings.Default
            });
        }
    }
}
