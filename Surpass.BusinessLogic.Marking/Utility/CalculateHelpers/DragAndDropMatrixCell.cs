namespace Surpass.BusinessLogic.Marking.Utility.CalculateHelpers
{
    /// <summary>
    /// One matrix entry: its current reduced value and whether it is a starred (Zero) or primed
    /// (ConcurrentZero) zero.
    /// </summary>
    internal sealed class DragAndDropMatrixCell
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Gets or sets the type of the cell.
        /// </summary>
        public DragAndDropMatrixCellType CellType { get; set; }
    }
}
