/*
 * Declares a learning outcome manager set up from a result document or element under a marking
 * methodology, exposing pass state, result data and per-item outcome results, and able to regrade
 * from boundary XML.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Surpass.Common.Model.Exams.LOBoundaries;

namespace Surpass.BusinessLogic.Marking.ExamMarking.LearningOutcomes.Interfaces
{
    internal interface ILearningOutcomeManager
    {
        bool IsPass { get; }

        XDocument ResultData { get; set; }

        XElement ResultFullData { get; }

        IEnumerable<LearningOutcomeItem> LOItemResults { get;  }

        /// <summary>
        /// Defaults: no ignored-item list and three decimal places for percentage rounding; the two
        /// overloads differ only in taking a document or element.
        /// </summary>
        void Initialise(EExamMarkingMethodolgy markingMethodolgy, LearningOutcome learningOutcome, XDocument document, XDocument ignoreItemList = null, int percentageRoundingDecimalPlaces = 3);

        void Initialise(EExamMarkingMethodolgy markingMethodolgy, LearningOutcome learningOutcome, XElement element, XDocument ignoreItemList = null, int percentageRoundingDecimalPlaces = 3);

        void UpdateGrade(XElement gradeBoundaryData, bool originalPassValue);
    }
}
