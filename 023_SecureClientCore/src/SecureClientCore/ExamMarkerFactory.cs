using Surpass.BusinessLogic.Marking.ExamMarking.Interfaces;
using Surpass.BusinessLogic.Marking.ExamMarking;
using SecureClientCore.Utility;

namespace SecureClientCore
{
    public class ExamMarkerFactory
    {
        /// <summary>
        /// Create a new ExamMarker instance, as the currently preferred exam marking component for use within the Surpass environment/architecture.
        /// </summary>
        public static IExamMarker GetDefaultExamMarker()
        {
            // Constants come from the factory on each call, so each marker uses whichever factory
            // is assigned at that moment.
            IConstants constants = ConstantsFactory.GetConstants();

            return new ExamMarker(constants.RESULTS_PERCENTAGE_SCORE_NUM_DECIMAL_PLACES, constants.REPORTING_CloseBoundaryType, constants.REPORTING_CloseBoundaryValue, constants.AUTO_MARK_UNATTEMPTED_HUMAN_MARKED_QUESTIONS);
        }

        /// <summary>
        /// Public, static and writable: replacing it changes the constants used by every later
        /// GetDefaultExamMarker call.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
    }
}
