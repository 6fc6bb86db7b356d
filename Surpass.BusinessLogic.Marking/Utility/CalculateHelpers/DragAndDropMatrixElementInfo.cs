namespace Surpass.BusinessLogic.Marking.Utility.CalculateHelpers
{
    /// <summary>
    /// Marks a row or column as covered during the search. ClearHandledElements resets it between
    /// phases.
    /// </summary>
    internal sealed class DragAndDropMatrixElementInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DragAndDropMatrixElementInfo"/> is handled.
        /// </summary>
        public bool Handled { get; set; }
    }
}
