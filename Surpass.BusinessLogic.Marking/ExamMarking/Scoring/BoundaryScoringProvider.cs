using System;
using System.Collections.Generic;
using System.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking.ScaleScoring;
using Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Models;
using Surpass.Common.Model.Exams.Enums;
using Surpass.Common.Model.Exams.ScaleScoring;
using Surpass.Common.Model.Utilities.Mathematics;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring
{
    /// <summary>
    /// The boundary scoring provider is responsible for the scoring of an exam and any related sections.
    /// It takes raw values and contextual information about an exam and provides scaled values as well as
    /// percentages where relevant.
    /// </summary>
    internal class BoundaryScoringProvider
    {
        private readonly EExamPassType _passType;
        private readonly decimal _totalMark;
        private readonly ScaleScoreType _scaleScoreType;
        private readonly List<ScaleScoreItem> _scaleScores;
        private readonly int _roundingDecimalPlaces;

        public BoundaryScoringProvider(EExamPassType passType,
                                       decimal totalMark,
                                       ScaleScoreType scaleScoreType,
                                       IEnumerable<ScaleScoreItem> scaleScores,
                                       int roundingDecimalPlaces)
        {
            _passType = passType;
            _totalMark = totalMark;
            _scaleScoreType = scaleScoreType;
            // Copies the mappings into a list, which throws if scaleScores is null.
            _scaleScores = scaleScores.ToList();
            _roundingDecimalPlaces = roundingDecimalPlaces;
        }

        /// <summary>
        /// Calculates score with value and percentage based on a raw boundary
        /// </summary>
        /// <param name="boundary">
        /// The boundary value, from which the value and percentage is calculated.
        /// If <see cref="passType"/> is EExamPassType.Mark, the value of <see cref="boundary"/> is used as the <see cref="Score.Value"/>.
        /// <see cref="Score.Percentage"/> is calculated from the boundary value, <see cref="totalMark"/> and <see cref="passType"/>.
        /// If <see cref="passType"/> is EExamPassType.Percentage, the value of <see cref="boundary"/> is used as the <see cref="Score.Percentage"/>.
        /// <see cref="Score.Value"/> is calculated from the boundary value, <see cref="totalMark"/> and <see cref="passType"/>.
        /// </param>        
        /// <param name="passType">
        /// If whether the boundary is a raw mark or a percentage value.
        /// If not provided, then the passType used in <see cref="BoundaryScoringProvider"/> constructor will be used.
        /// </param>        
        /// <param name="totalMark">
        /// The total mark to use for the calculation of value and percentage. Required if <see cref="BoundaryScoringProvider"/>'s <see cref="totalMark"/> constructor parameter was 0.
        /// </param>
        /// <returns></returns>
        public Score GetBoundaryScore(decimal boundary, EExamPassType? passType = null, decimal? totalMark = null)
        {
            // Per-call arguments override the constructor values. Sections use this to score with
            // their own pass type and total.
            var calculationPassType = passType ?? _passType;
            var calculationTotalMark = totalMark ?? _totalMark;

            // Only Percentage is converted; any other pass type keeps the boundary as the value.
            // Example: 40% of a 50-mark total at 2 places gives 20.00.
            var value = calculationPassType == EExamPassType.Percentage ? ConvertPercentageToMark(boundary, calculationTotalMark) : boundary;

            // Percentage stays null for pass types other than Mark and Percentage.
            decimal? percentage = null;
            if (calculationPassType == EExamPassType.Mark)
            {
                // Example: a boundary of 30 out of 40 gives 75.
                percentage = ConvertMarkToPercentage(boundary, calculationTotalMark);
            }
            else if (calculationPassType == EExamPassType.Percentage)
            {
                percentage = boundary;
            }

            return new Score
            {
                Value = value,
                Percentage = percentage
            };
        }

        /// <summary>
        /// Gets a boundary scaled to the scoring exam's ScaleScoreType or null if not applicable (see notes).
        /// </summary>
        /// <param name="boundary">
        /// The boundary value, which will be used to calculate the scaled score. If the exam's <see cref="passType"/>
        /// is <see cref="EExamPassType.Percentage"/>, then the boundary will be converted to a raw mark first.
        /// </param>
        /// <returns>
        /// Returns the scaled boundary if the exam's <see cref="passType"/> and <see cref="scaleScoreType"/> are applicable. (see notes)
        /// a) <see cref="passType"/> must be <see cref="EExamPassType.NoneExam"/> and <see cref="scaleScoreType"/> must be <see cref="ScaleScoreType.Raw"/>
        /// b) <see cref="passType"/> must be <see cref="EExamPassType.Mark"/> or <see cref="EExamPassType.Percentage"/> and <see cref="scaleScoreType"/>
        /// must be <see cref="ScaleScoreType.MarkMapping"/>
        /// After the appropriate scaling mapping has been chosen, the scaled score is calculated via <see cref="ScaleScoreCalculator.GetScaleScore"/>.
        /// If the scaled mapping was not applicable, then the return value of this method is null.
        /// </returns>
        public decimal? GetScaledBoundary(decimal boundary)
        {
            decimal? scoreScaled = null;

            // Only these two combinations produce a scaled score; every other combination returns
            // null.
            bool scoringConfigurationRequiresScaleScore =
                (_passType == EExamPassType.NoneExam && _scaleScoreType == ScaleScoreType.Raw) ||
                ((_passType == EExamPassType.Mark || _passType == EExamPassType.Percentage) && _scaleScoreType == ScaleScoreType.MarkMapping);

            if (scoringConfigurationRequiresScaleScore)
            {
                if (_passType == EExamPassType.Percentage)
                {
                    // Scale mappings are looked up by mark, so a percentage boundary is first
                    // converted against the constructor total.
                    boundary = ConvertPercentageToMark(boundary);
                }

                scoreScaled = ScaleScoreCalculator.GetScaleScore(boundary, _scaleScores, _scaleScoreType);
            }

            return scoreScaled;
        }

        private decimal ConvertPercentageToMark(decimal percentage, decimal? totalMark = null)
        {
            var calculationTotalMark = totalMark ?? _totalMark;

            if (totalMark == 0)
            {
                return 0;
            }

            // Rounds half away from zero, so 12.5 at 0 places gives 13.
            return SurpassMath.Round(percentage / 100 * calculationTotalMark, _roundingDecimalPlaces, MidpointRounding.AwayFromZero);
        }

        private decimal ConvertMarkToPercentage(decimal mark, decimal totalMark)
        {
            // A zero total gives 0% instead of dividing by zero.
            if (totalMark == 0)
            {
                return 0;
            }

            return SurpassMath.Round(mark * 100 / totalMark, _roundingDecimalPlaces, MidpointRounding.AwayFromZero);
        }
    }
}
