using SecureClientCore.Utility;
using Surpass.BusinessLogic.Marking.ExamMarking;
using Surpass.BusinessLogic.Marking.ExamMarking.Interfaces;

namespace SecureClientCore
{
   /// <summary>
   /// Class which provides an instance of a <see cref="IExamMarker"/>.
   /// </summary>
    public class ExamMarkerFactory
    {
        /// <summary>
        /// The constants factory used.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// Gets the default instance of an <see cref="IExamMarker"/> to use for calculations/marking results.
        /// </summary>
        /// <returns>An <see cref="IExamMarker"/>.</returns>
        public static IExamMarker GetDefaultExamMarker()
        {
            // Constants are read on every call, so replacing ConstantsFactory changes every marker
            // created afterwards.
            IConstants constants = ConstantsFactory.GetConstants();
            // Each call builds a new marker, configured only from these four constant values.
            ExamMarker examMarker = new ExamMarker(constants.RESULTS_PERCENTAGE_SCORE_NUM_DECIMAL_PLACES, 
                constants.REPORTING_CloseBoundaryType,
                constants.REPORTING_CloseBoundaryValue,
                constants.AUTO_MARK_UNATTEMPTED_HUMAN_MARKED_QUESTIONS
                );
            return examMarker;
        }
    }
}
