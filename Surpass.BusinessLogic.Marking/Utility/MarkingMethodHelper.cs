using Surpass.BusinessLogic.Marking.PageMarking.Model;

namespace Surpass.BusinessLogic.Marking.Utility
{
    internal static class MarkingMethodHelper
    {
        /// <summary>
        /// Gets the type of the drag and drop marking.
        /// </summary>
        /// <param name="markingMethod">The marking method.</param>
        /// <returns></returns>
        public static string GetDragAndDropMarking(EMarkingMethod markingMethod)
        {
            // Maps the marking method to the string used for the drag-and-drop marking type in the
            // output.
            switch (markingMethod)
            {
                case EMarkingMethod.Cumulative:
                    return "PartialMark";

                case EMarkingMethod.Absolute:
                    return "AwardAllCorrect";

                // Any other value gives a placeholder string rather than throwing, so callers must
                // check for it themselves.
                default:
                    return "UnknownMarkingMethod";
            }
        }
    }
}
