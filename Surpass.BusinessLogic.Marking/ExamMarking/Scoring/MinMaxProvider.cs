/*
 * Builds the score objects that describe the lowest and highest results of an exam or section.
 * GetScaledScore uses the pass type and scale score type fixed at construction, and adds a scaled
 * value through ScaleScoreCalculator only for mark mapping. GetScore takes its pass type per call
 * and never scales. Both return null for NoneExam or for any pass type other than Mark and
 * Percentage.
 */
using System.Collections.Generic;
using System.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking.ScaleScoring;
using Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Models;
using Surpass.Common.Model.Exams.Enums;
using Surpass.Common.Model.Exams.ScaleScoring;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring
{
    internal class MinMaxProvider
    {
        private readonly EExamPassType _passType;
        private readonly ScaleScoreType _scaleScoreType;
        private readonly List<ScaleScoreItem> _scaleScores;

        public MinMaxProvider(EExamPassType passType, ScaleScoreType scaleScoreType, IEnumerable<ScaleScoreItem> scaleScores)
        {
            _passType = passType;
            _scaleScoreType = scaleScoreType;
            // The scale scores are copied into a new list, so later changes to the caller's
            // sequence do not reach this provider.
            _scaleScores = scaleScores.ToList();
        }

        /// <summary>
        /// Gets a scaled scored based on the provided value and percentage.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="percentage"></param>
        /// <returns></returns>
        public ScaledScore GetScaledScore(decimal value, decimal percentage)
        {
            if (_passType == EExamPassType.NoneExam)
            {
                return null;
            }

            if (_passType == EExamPassType.Percentage || _passType == EExamPassType.Mark)
            {
                // Stays null unless the scale score type is MarkMapping, so Raw or any other type
                // yields a ScaledScore with no scaled value.
                decimal? scaledValue = null;
                if (_scaleScoreType == ScaleScoreType.MarkMapping)
                {
                    scaledValue = ScaleScoreCalculator.GetScaleScore(value, _scaleScores, _scaleScoreType);
                }
                
                return new ScaledScore
                {
                    Value = value,
                    Percentage = percentage,
                    ScaledValue = scaledValue
                };
            }

            return null;
        }

        /// <summary>
        /// Unlike GetScaledScore, the pass type comes from the caller, so sections with their own
        /// pass type can be scored by one provider.
        /// </summary>
        public Score GetScore(EExamPassType passType, decimal value, decimal percentage)
        {
            if (passType == EExamPassType.NoneExam)
            {
                return null;
            }

            if (passType == EExamPassType.Percentage || passType == EExamPassType.Mark)
            {
                return new Score
                {
                    Value = value,
                    Percentage = percentage
                };
            }

            return null;
        }
    }
}
