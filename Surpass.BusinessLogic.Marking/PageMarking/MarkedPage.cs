/*
 * Holds the marking outcome of one page: the mark, whether it was attempted and answered
 * correctly, and the candidate's response XML. The five-argument constructor first runs the
 * four-argument one, so Mark is already set when it derives AwardedMark by scaling Mark by the
 * total mark and rounding. The four-argument constructor leaves AwardedMark null.
 */
using System;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.PageMarking.Interfaces;
using Surpass.Common.Model.Utilities.Mathematics;
using Surpass.Common.Model.Utilities.Mathematics.Rounding;

namespace Surpass.BusinessLogic.Marking.PageMarking
{
    public class MarkedPage : IMarkedPage
    {
        public MarkedPage(decimal mark, bool attempted, bool answeredCorrectly, XElement candidateResponseXML)
        {
            Mark = mark;
            Attempted = attempted;
            AnsweredCorrectly = answeredCorrectly;
            CandidateResponseXML = candidateResponseXML;
        }

        public MarkedPage(decimal mark, bool attempted, bool answeredCorrectly, XElement candidateResponseXML, decimal totalMark)
            : this(mark, attempted, answeredCorrectly, candidateResponseXML)
        {
            AwardedMark = CalculateAwardedMark(totalMark);
        }

        public decimal Mark { get; private set; }

        public bool Attempted { get; private set; }

        public XElement CandidateResponseXML { get; private set; }

        /// <summary>
        /// The candidate answered this page correctly
        /// </summary>
        public bool AnsweredCorrectly { get; private set; }

        public decimal? AwardedMark { get; }

        private decimal CalculateAwardedMark(decimal totalMark)
        {
            // The decimal places come from totalMark, and midpoints round away from zero. For
            // example, Mark 0.5 and totalMark 3 give 1.5 before rounding.
            return SurpassMath.Round(Mark * totalMark, CustomItemMarkRounding.GetNumberOfDecimalPlacesForRounding(totalMark), MidpointRounding.AwayFromZero);
        }
    }
}
