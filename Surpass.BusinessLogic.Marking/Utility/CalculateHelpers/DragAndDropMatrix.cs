/*
 * Copies an integer grid into mutable cells, with one Handled flag per row and one per column, so
 * the drag-and-drop mark calculator can rewrite values, cell types and flags in place while it
 * searches for an assignment. The constructor copies every value into its own cell object, so
 * later changes never reach the caller's array. All flags start false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Surpass.BusinessLogic.Marking.Utility.CalculateHelpers
{
    internal sealed class DragAndDropMatrix
    {
        private int _rowCount;
        private int _columnCount;
        private ReadOnlyCollection<DragAndDropMatrixElementInfo> _rowInfos;
        private ReadOnlyCollection<DragAndDropMatrixElementInfo> _columnInfos;
        /// <summary>
        /// Maps each row index from 0 to RowCount - 1 to that row's cells in column order; the
        /// indexer reads through it.
        /// </summary>
        private Dictionary<int, List<DragAndDropMatrixCell>> _rowValuesDict;

        public DragAndDropMatrix(int[,] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            Initialize(data);
        }

        #region Properties

        /// <summary>
        /// Gets the row count.
        /// </summary>
        public int RowCount => _rowCount;

        /// <summary>
        /// Gets the column count.
        /// </summary>
        public int ColumnCount => _columnCount;

        /// <summary>
        /// Gets the row infos.
        /// </summary>
        public ReadOnlyCollection<DragAndDropMatrixElementInfo> RowInfos => _rowInfos;

        /// <summary>
        /// Gets the column infos.
        /// </summary>
        public ReadOnlyCollection<DragAndDropMatrixElementInfo> ColumnInfos => _columnInfos;

        /// <summary>
        /// Gets the <see cref="DragAndDropMatrixCell"/> with the specified row index.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        /// <param name="columnIndex">Index of the column.</param>
        /// <returns></returns>
        public DragAndDropMatrixCell this[int rowIndex, int columnIndex]
        {
            // Both indices are checked against the counts before the lookup, so a bad index gives
            // ArgumentOutOfRangeException rather than a dictionary or list error.
            get
            {
                if (rowIndex < 0 || rowIndex >= RowCount)
                    throw new ArgumentOutOfRangeException(nameof(rowIndex));

                if (columnIndex < 0 || columnIndex >= ColumnCount)
                    throw new ArgumentOutOfRangeException(nameof(columnIndex));

                return _rowValuesDict[rowIndex][columnIndex];
            }
        }
        #endregion

        #region Methods

        private void Initialize(int[,] data)
        {
            // Dimension 0 gives the rows and dimension 1 the columns; a 2x3 array yields 2 row
            // flags, 3 column flags and 6 cells.
            _rowCount = data.GetLength(0);
            _columnCount = data.GetLength(1);

            _rowValuesDict = new Dictionary<int, List<DragAndDropMatrixCell>>();

            List<DragAndDropMatrixElementInfo> rowInfos = new List<DragAndDropMatrixElementInfo>();

            for (int i = 0; i < _rowCount; i++)
            {
                var rowInfo = new DragAndDropMatrixElementInfo();
                rowInfos.Add(rowInfo);

                var matrixCells = new List<DragAndDropMatrixCell>();
                _rowValuesDict[i] = matrixCells;

                for (int j = 0; j < _columnCount; j++)
                {
                    matrixCells.Add(new DragAndDropMatrixCell { Value = data[i, j] });
                }
            }

            // The read-only wrappers stop callers adding or removing flags, but each flag object
            // stays writable, and the calculator sets and clears them directly.
            _rowInfos = rowInfos.AsReadOnly();

            List<DragAndDropMatrixElementInfo> columnInfos = new List<DragAndDropMatrixElementInfo>();

            for (int i = 0; i < _columnCount; i++)
            {
                columnInfos.Add(new DragAndDropMatrixElementInfo());
            }

            _columnInfos = columnInfos.AsReadOnly();
        }

        #endregion
    }
}
