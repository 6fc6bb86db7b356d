/*
 * Decides whether a candidate who did not pass came within a set margin of passing, and records
 * the outcome in a result builder. The constructor fixes the candidate's total mark, percentage,
 * theta and section flag. GetCloseValue turns the reporting boundary into a margin and tests the
 * current pass settings through IsCloseValueShouldBeTrue, and under FullMark it also tests the
 * original settings. The outcome always reaches the builder as attributes, but only the FullMark
 * path also reports it through the return value.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.Providers
{
    using System;
    using Surpass.BusinessLogic.Marking.ExamMarking.ResultBuilder;
    using Surpass.Common.Model.Exams.Enums;

    internal class CloseValueProvider
    {
        private readonly decimal _totalExamMark;
        private readonly decimal _userExamPercentage;
        /// <summary>
        /// Only a value of 1 lets a candidate count as close; any other value blocks it for every
        /// pass type.
        /// </summary>
        private readonly int _userPassAllSections;
        private readonly decimal? _userExamTheta;
        private readonly ICloseValueResultDataDocBuilder _resultBuilder;

        public CloseValueProvider(decimal totalExamMark, decimal userExamPercentage, int userPassAllSections, decimal? userExamTheta, ICloseValueResultDataDocBuilder resultBuilder)
        {
            _totalExamMark = totalExamMark;
            _userExamPercentage = userExamPercentage;
            _userPassAllSections = userPassAllSections;
            _userExamTheta = userExamTheta;
            _resultBuilder = resultBuilder;
        }

        public bool GetCloseValue(int reportingCloseBoundaryType, double reportingCloseBoundaryValue, EExamMarkingMethodolgy markingMethodology, EExamPassType examPassType, decimal examPassMark, int userExamPassValue, EExamPassType originalExamPassType, decimal originalExamPassMark, int originalUserExamPassValue)
        {
            var closeValue = false;

            decimal closeDelta;

            // Boundary types 1 and 2 use the value as it stands. Any other type treats it as marks
            // and turns it into percent of the total, so 3 marks with a total of 60 gives a margin
            // of 5, and a zero total gives a zero margin.
            switch (reportingCloseBoundaryType)
            {
                case 1:
                case 2: { closeDelta = Convert.ToDecimal(reportingCloseBoundaryValue); } break;
                default: { closeDelta = _totalExamMark > decimal.Zero ? 100 * (Convert.ToDecimal(reportingCloseBoundaryValue) / _totalExamMark) : decimal.Zero; } break;
            }

            // Outside FullMark, the original close value is first carried over from the earlier
            // result, and only the current close flag may then be set. closeValue stays false on
            // this path.
            if (markingMethodology != EExamMarkingMethodolgy.FullMark)
            {
                _resultBuilder.WithUpdateOriginalCloseValue();

                if (userExamPassValue == 0 && IsCloseValueShouldBeTrue(examPassType, examPassMark, closeDelta))
                {
                     _resultBuilder.WithCloseValueAsTrue();
                }
            }
            else
            {
                if (userExamPassValue == 0 && IsCloseValueShouldBeTrue(examPassType, examPassMark, closeDelta))
                {
                    _resultBuilder.WithCloseValueAsTrue();
                    closeValue = true;
                }

                // The original pass type and mark are tested on their own, so the current and
                // original flags can differ.
                if (originalUserExamPassValue == 0 && IsCloseValueShouldBeTrue(originalExamPassType, originalExamPassMark, closeDelta))
                {
                    _resultBuilder.WithOriginalCloseValueAsTrue();
                }
            }

            return closeValue;
        }

        private bool IsCloseValueShouldBeTrue(EExamPassType passType, decimal passMark, decimal closeDelta)
        {
            var closeValueShouldBeTrue = false;

            if (passType == EExamPassType.Percentage || passType == EExamPassType.Count)
            {
                decimal passScorePercentage = 0;

                // A Count pass mark (in marks) is converted to percent of the total. For example,
                // 30 of 60 gives 50. With a zero total it stays 0, so any eligible fail counts as
                // close. A Percentage pass mark is compared directly with the percentage.
                if (passType == EExamPassType.Count && _totalExamMark != decimal.Zero)
                {
                    passScorePercentage = 100 * (passMark / _totalExamMark);
                }
                else if (passType == EExamPassType.Percentage)
                {
                    passScorePercentage = passMark;
                }

                // The margin lifts the candidate's percentage. For example, 47 plus 5 reaches a
                // pass percentage of 50, so the result is true as long as the section flag is 1.
                if ((_userExamPercentage + closeDelta) >= passScorePercentage && _userPassAllSections == 1)
                {
                    closeValueShouldBeTrue = true;
                }
            }
            else if (passType == EExamPassType.ThetaScore)
            {
                // A missing theta counts as 0, and the margin is added to the theta unchanged. For
                // example, theta 0.8 with a margin of 0.3 reaches a pass mark of 1.0.
                if (((_userExamTheta ?? 0) + closeDelta) >= passMark && _userPassAllSections == 1)
                {
                    closeValueShouldBeTrue = true;
                }
            }

            // Pass types other than Percentage, Count and ThetaScore give false.
            return closeValueShouldBeTrue;
        }
    }
}
