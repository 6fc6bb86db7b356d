using System;

namespace Surpass.BusinessLogic.Marking.Utility.CalculateHelpers
{
    /// <summary>
    /// Row and column position of a cell. Negative indices are rejected, so the -1 "not found"
    /// results can never be stored here.
    /// </summary>
    internal sealed class DragAndDropMatrixCellInfo
    {
        private int _rowIndex;

        /// <summary>
        /// Gets the index of the row.
        /// </summary>
        public int RowIndex
        {
            get { return _rowIndex; }
            set
            {
                // Throws for a negative index, including one set after construction.
                if (value < 0)
                    throw new ArgumentOutOfRangeException(nameof(value));

                _rowIndex = value;
            }
        }

        private int _columnIndex;

        /// <summary>
        /// Gets the index of the column.
        /// </summary>
        public int ColumnIndex
        {
            get { return _columnIndex; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(nameof(value));

                _columnIndex = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DragAndDropMatrixCellInfo"/> class.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        /// <param name="columnIndex">Index of the column.</param>
        public DragAndDropMatrixCellInfo(int rowIndex, int columnIndex)
        {
            this.RowIndex = rowIndex;
            this.ColumnIndex = columnIndex;
        }
    }
}
