/*
 * Computes the highest total mark reachable when each row of the mark grid is paired with a
 * different column, by solving an assignment problem. GetTotalMark pads the grid to a square with
 * zero marks and flips each mark to the maximum minus that mark, so the largest mark becomes the
 * smallest cost. It then runs a Hungarian-style minimum-cost search over the flipped copy. The
 * search is a loop of numbered steps that share one DragAndDropMatrix: the Zero cell type marks
 * starred zeros, ConcurrentZero marks primed zeros, and the row and column Handled flags act as
 * cover lines. The chosen cells are read back from an unflipped copy and their marks summed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Surpass.BusinessLogic.Marking.Utility.CalculateHelpers
{
    public static class DragAndDropWeightedTotalMarkCalculator
    {
        public static int GetTotalMark(int[,] zoneOptionMarks)
        {
            if (zoneOptionMarks == null)
            {
                throw new ArgumentNullException(nameof(zoneOptionMarks));
            }

            // A 0xN or Nx0 array has Length 0 and is rejected here, before any dimension is used.
            if (zoneOptionMarks.Length == 0)
            {
                throw new ArgumentException(nameof(zoneOptionMarks));
            }

            // Worked example: [[3,1],[2,5]] is already square; flipped with maximum 5 it becomes
            // [[2,4],[3,0]], the search picks (0,0) and (1,1), and the result is 3 + 5 = 8 taken
            // from the unflipped copy.
            var squaredArray = GetSquaredArray(zoneOptionMarks);

            // The clones keep the input array untouched, since FlipArray changes its argument in
            // place and GetSquaredArray returns the input itself when it is already square.
            var tempArray1 = (int[,])squaredArray.Clone();

            DragAndDropMatrix originalMatrix = new DragAndDropMatrix(tempArray1);

            var newTempArray = FlipArray((int[,])squaredArray.Clone());
            DragAndDropMatrix flippedMatrix = new DragAndDropMatrix(newTempArray);

            // Minimising cost on the flipped grid maximises marks on the original, because every
            // cell was turned into the same constant minus its mark.
            var cellsWithZero = GetOptimalMatrixCellInfos(flippedMatrix);

            // Padded cells hold 0 in the original, so a row or column matched to padding adds
            // nothing to the total.
            var sum = cellsWithZero.Aggregate(0, (totalMark, current) =>
                     totalMark + originalMatrix[current.RowIndex, current.ColumnIndex].Value);

            return sum;
        }

        /// <summary>
        /// Pads a non-square array with zero rows or columns up to the larger dimension, keeping
        /// existing values at the same indices; e.g. a 1x2 [[4,7]] becomes [[4,7],[0,0]]. A square
        /// input is returned as the same instance, not a copy.
        /// </summary>
        private static int[,] GetSquaredArray(int[,] zoneOptionMarks)
        {
            var rowCount = zoneOptionMarks.GetLength(0);
            var columnCount = zoneOptionMarks.GetLength(1);

            var maxDimension = Math.Max(rowCount, columnCount);

            if (rowCount != columnCount)
            {
                var newZoneOptionMarks = new int[maxDimension, maxDimension];

                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < columnCount; j++)
                    {
                        newZoneOptionMarks[i, j] = zoneOptionMarks[i, j];
                    }
                }

                return newZoneOptionMarks;
            }

            return zoneOptionMarks;
        }

        /// <summary>
        /// Replaces each value v by max - v in place, so every result is at least 0 and any cell
        /// holding the maximum becomes 0; e.g. [[4,7],[0,0]] with maximum 7 becomes [[3,0],[7,7]].
        /// </summary>
        private static int[,] FlipArray(int[,] array)
        {
            var maxValue = ConvertToList(array).Max();

            for (int i = 0; i < array.GetLength(0); i++)
            {
                for (int j = 0; j < array.GetLength(1); j++)
                {
                    array[i, j] = -array[i, j];
                    array[i, j] += maxValue;
                }
            }

            return array;
        }

        private static List<int> ConvertToList(int[,] array)
        {
            int[] arrayToConvert = new int[array.GetLength(0) * array.GetLength(1)];
            // Buffer.BlockCopy copies the multidimensional array's elements as raw bytes in
            // row-major order, so the byte count is the element count times sizeof(int).
            Buffer.BlockCopy(array, 0, arrayToConvert, 0, arrayToConvert.Length * sizeof(int));

            return new List<int>(arrayToConvert);
        }

        private static List<DragAndDropMatrixCellInfo> GetOptimalMatrixCellInfos(DragAndDropMatrix matrix)
        {
            // Subtracting each row's minimum leaves at least one zero per row, and
            // MarkUniqueeZeros then stars a first set of zeros with no two in the same row or
            // column, clearing the flags it used before the loop starts.
            DecreaseCellValues(matrix);
            MarkUniqueeZeros(matrix);
            // StepThree writes its path into this array, which is sized to the number of cells and
            // reused on every pass.
            DragAndDropMatrixCellInfo[] searchRange =
                new DragAndDropMatrixCellInfo[matrix.RowCount * matrix.ColumnCount];
            // StepTwo writes the position of the prime it ends on into this shared object, and
            // StepThree starts its path from there.
            var searchStart = new DragAndDropMatrixCellInfo(0, 0);
            SearchProgress progress = SearchProgress.StepOne;

            // Transitions: StepOne ends the loop or goes to StepTwo; StepTwo goes to StepThree or
            // StepFour; StepThree returns to StepOne, and StepFour returns to StepTwo.
            while (progress != SearchProgress.Completed)
            {
                switch (progress)
                {
                    case SearchProgress.StepOne:
                        progress = PerformStepOne(matrix);
                        break;

                    case SearchProgress.StepTwo:
                        progress = PerformStepTwo(matrix, searchStart);
                        break;

                    case SearchProgress.StepThree:
                        progress = PerformStepThree(matrix, searchRange, searchStart);
                        break;

                    case SearchProgress.StepFour:
                        progress = PerformStepFour(matrix);
                        break;
                }
            }

            // The loop ends only when the number of columns holding a star equals RowCount, and
            // the inner break keeps just the first starred cell of each row.
            List<DragAndDropMatrixCellInfo> results = new List<DragAndDropMatrixCellInfo>();

            for (int r = 0; r < matrix.RowCount; r++)
            {
                for (int c = 0; c < matrix.ColumnCount; c++)
                {
                    if (matrix[r, c].CellType == DragAndDropMatrixCellType.Zero)
                    {
                        results.Add(new DragAndDropMatrixCellInfo(r, c));
                        break;
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Row reduction: e.g. a row [7,7] has minimum 7 and becomes [0,0], while a row [3,0] has
        /// minimum 0 and stays as it is.
        /// </summary>
        private static void DecreaseCellValues(DragAndDropMatrix matrix)
        {
            for (int i = 0; i < matrix.RowCount; i++)
            {
                int minValue = int.MaxValue;

                for (int j = 0; j < matrix.ColumnCount; j++)
                {
                    minValue = Math.Min(minValue, matrix[i, j].Value);
                }

                for (int j = 0; j < matrix.ColumnCount; j++)
                {
                    matrix[i, j].Value -= minValue;
                }
            }
        }

        /// <summary>
        /// Scans in row-major order and stars a zero only when neither its row nor its column
        /// already has one, using the Handled flags to remember taken lines; e.g. [[3,0],[0,0]]
        /// stars (0,1) and then (1,0).
        /// </summary>
        private static void MarkUniqueeZeros(DragAndDropMatrix matrix)
        {
            for (int i = 0; i < matrix.RowCount; i++)
            {
                for (int j = 0; j < matrix.ColumnCount; j++)
                {
                    if (matrix[i, j].Value == 0 && !matrix.RowInfos[i].Handled &&
                        !matrix.ColumnInfos[j].Handled)
                    {
                        matrix[i, j].CellType = DragAndDropMatrixCellType.Zero;
                        matrix.RowInfos[i].Handled = true;
                        matrix.ColumnInfos[j].Handled = true;
                    }
                }
            }

            ClearHandledElements(matrix);
        }

        /// <summary>
        /// Covers are clear on entry, because MarkUniqueeZeros and StepThree both clear them before
        /// control reaches here. This step covers each column containing a star and finishes once
        /// the covered count reaches RowCount.
        /// </summary>
        private static SearchProgress PerformStepOne(DragAndDropMatrix matrix)
        {
            for (int i = 0; i < matrix.RowCount; i++)
            {
                for (int j = 0; j < matrix.ColumnCount; j++)
                {
                    if (matrix[i, j].CellType == DragAndDropMatrixCellType.Zero)
                    {
                        matrix.ColumnInfos[j].Handled = true;
                    }
                }
            }

            int handledColumnCount = matrix.ColumnInfos.Count(x => x.Handled);

            if (handledColumnCount != matrix.RowCount)
                return SearchProgress.StepTwo;
            else
                return SearchProgress.Completed;
        }

        /// <summary>
        /// Repeatedly primes an uncovered zero. If the prime's row has no star, the prime starts a
        /// path in StepThree. Otherwise the row is covered and the star's column uncovered, which
        /// can expose more zeros on the next pass. When no uncovered zero is left, StepFour adjusts
        /// the values.
        /// </summary>
        private static SearchProgress PerformStepTwo(DragAndDropMatrix matrix, DragAndDropMatrixCellInfo searchStart)
        {
            while (true)
            {
                // FindZero tests Value rather than CellType, so zeros produced by StepFour are
                // found as well as the original ones.
                var cellInfo = FindZero(matrix);

                if (cellInfo == null)
                {
                    return SearchProgress.StepFour;
                }

                matrix[cellInfo.RowIndex, cellInfo.ColumnIndex].CellType =
                    DragAndDropMatrixCellType.ConcurrentZero;

                int columnIndex = FindZeroInRow(matrix, cellInfo.RowIndex);

                if (columnIndex == -1)
                {
                    searchStart.ColumnIndex = cellInfo.ColumnIndex;
                    searchStart.RowIndex = cellInfo.RowIndex;

                    return SearchProgress.StepThree;
                }
                else
                {
                    matrix.RowInfos[cellInfo.RowIndex].Handled = true;
                    matrix.ColumnInfos[columnIndex].Handled = false;
                }
            }
        }

        /// <summary>
        /// Builds an alternating path: from the current column it finds the starred zero, then
        /// finds the primed zero in that star's row and moves to the prime's column; it stops at a
        /// column with no star.
        /// </summary>
        private static SearchProgress PerformStepThree(DragAndDropMatrix matrix,
            DragAndDropMatrixCellInfo[] searchRange, DragAndDropMatrixCellInfo searchStart)
        {
            int foundCellIndex = 0;
            // Entry 0 is the prime left by StepTwo, and each loop iteration appends a star and
            // then a prime, so the path always starts and ends with a prime.
            searchRange[0] = searchStart;

            while (true)
            {
                int rowIndex = FindZeroInColumn(matrix, searchRange[foundCellIndex].ColumnIndex);

                if (rowIndex == -1)
                {
                    break;
                }
                else
                {
                    foundCellIndex++;
                    searchRange[foundCellIndex] = new DragAndDropMatrixCellInfo(rowIndex,
                        searchRange[foundCellIndex - 1].ColumnIndex);

                    int columnIndex =
                        FindConcurrentZeroInRow(matrix, searchRange[foundCellIndex].RowIndex);

                    foundCellIndex++;
                    searchRange[foundCellIndex] = new DragAndDropMatrixCellInfo(
                        searchRange[foundCellIndex - 1].RowIndex, columnIndex);
                }
            }

            // Along the path stars become plain cells and primes become stars; since the path
            // holds one more prime than stars, the star count rises by one. All covers and
            // leftover primes are then cleared before StepOne recounts.
            ApplyFoundZeros(matrix, searchRange, foundCellIndex + 1);
            ClearHandledElements(matrix);
            ClearConcurrentZero(matrix);

            return SearchProgress.StepOne;
        }

        /// <summary>
        /// Adds the smallest uncovered value to every cell of a covered row and subtracts it from
        /// every cell of an uncovered column. Uncovered cells drop by that minimum, cells crossed
        /// by a covered row and a covered column rise by it, and the rest have no net change.
        /// Example: with minimum 2, an uncovered 5 becomes 3, and a doubly covered 1 becomes 3.
        /// </summary>
        private static SearchProgress PerformStepFour(DragAndDropMatrix matrix)
        {
            int minValue = FindMinimumValue(matrix);

            for (int r = 0; r < matrix.RowCount; r++)
            {
                for (int c = 0; c < matrix.ColumnCount; c++)
                {
                    if (matrix.RowInfos[r].Handled)
                    {
                        matrix[r, c].Value += minValue;
                    }

                    if (!matrix.ColumnInfos[c].Handled)
                    {
                        matrix[r, c].Value -= minValue;
                    }
                }
            }

            return SearchProgress.StepTwo;
        }

        /// <summary>
        /// Takes the minimum over cells whose row and column are both uncovered; the result stays
        /// int.MaxValue if every cell is covered.
        /// </summary>
        private static int FindMinimumValue(DragAndDropMatrix matrix)
        {
            int minValue = int.MaxValue;

            for (int r = 0; r < matrix.RowCount; r++)
            {
                for (int c = 0; c < matrix.ColumnCount; c++)
                {
                    if (!matrix.RowInfos[r].Handled && !matrix.ColumnInfos[c].Handled)
                    {
                        minValue = Math.Min(minValue, matrix[r, c].Value);
                    }
                }
            }

            return minValue;
        }

        private static int FindZeroInRow(DragAndDropMatrix matrix, int rowIndex)
        {
            return FindCellTypeInRow(matrix, rowIndex, DragAndDropMatrixCellType.Zero);
        }

        private static int FindConcurrentZeroInRow(DragAndDropMatrix matrix, int rowIndex)
        {
            return FindCellTypeInRow(matrix, rowIndex, DragAndDropMatrixCellType.ConcurrentZero);
        }

        /// <summary>
        /// Returns the first column in the row whose cell has the given type, or -1 when there is
        /// none.
        /// </summary>
        private static int FindCellTypeInRow(DragAndDropMatrix matrix, int rowIndex,
            DragAndDropMatrixCellType cellType)
        {
            for (int i = 0; i < matrix.ColumnCount; i++)
            {
                if (matrix[rowIndex, i].CellType == cellType)
                {
                    return i;
                }
            }

            return -1;
        }

        private static int FindZeroInColumn(DragAndDropMatrix matrix, int columnIndex)
        {
            for (int i = 0; i < matrix.RowCount; i++)
            {
                if (matrix[i, columnIndex].CellType == DragAndDropMatrixCellType.Zero)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the first uncovered cell with value 0 in row-major order, or null.
        /// </summary>
        private static DragAndDropMatrixCellInfo FindZero(DragAndDropMatrix matrix)
        {
            for (int r = 0; r < matrix.RowCount; r++)
            {
                for (int c = 0; c < matrix.ColumnCount; c++)
                {
                    if (matrix[r, c].Value == 0 && !matrix.RowInfos[r].Handled &&
                        !matrix.ColumnInfos[c].Handled)
                    {
                        return new DragAndDropMatrixCellInfo(r, c);
                    }
                }
            }

            return null;
        }

        private static void ApplyFoundZeros(DragAndDropMatrix matrix,
            DragAndDropMatrixCellInfo[] searchRange, int searchRangeLength)
        {
            // Only entries 0 to searchRangeLength - 1 are read; entries left from earlier, longer
            // paths stay in the array but are ignored.
            for (int i = 0; i < searchRangeLength; i++)
            {
                if (matrix[searchRange[i].RowIndex, searchRange[i].ColumnIndex].CellType ==
                    DragAndDropMatrixCellType.Zero)
                {
                    matrix[searchRange[i].RowIndex, searchRange[i].ColumnIndex].CellType =
                        DragAndDropMatrixCellType.None;
                }
                else if (matrix[searchRange[i].RowIndex, searchRange[i].ColumnIndex].CellType ==
                         DragAndDropMatrixCellType.ConcurrentZero)
                {
                    matrix[searchRange[i].RowIndex, searchRange[i].ColumnIndex].CellType =
                        DragAndDropMatrixCellType.Zero;
                }
            }
        }

        private static void ClearConcurrentZero(DragAndDropMatrix matrix)
        {
            for (int r = 0; r < matrix.RowCount; r++)
            {
                for (int c = 0; c < matrix.ColumnCount; c++)
                {
                    if (matrix[r, c].CellType == DragAndDropMatrixCellType.ConcurrentZero)
                    {
                        matrix[r, c].CellType = DragAndDropMatrixCellType.None;
                    }
                }
            }
        }

        private static void ClearHandledElements(DragAndDropMatrix matrix)
        {
            foreach (var rowInfo in matrix.RowInfos)
            {
                rowInfo.Handled = false;
            }

            foreach (var columnInfo in matrix.ColumnInfos)
            {
                columnInfo.Handled = false;
            }
        }

        private enum SearchProgress
        {
            /// <summary>
            /// Represents the optimization search has ended.
            /// </summary>
            Completed = 0,
            /// <summary>
            /// Represents the first option search step.
            /// </summary>
            StepOne,
            /// <summary>
            /// Represents the second option search step.
            /// </summary>
            StepTwo,
            /// <summary>
            /// Represents the third option search step.
            /// </summary>
            StepThree,
            /// <summary>
            /// Represents the fourth option search step.
            /// </summary>
            StepFour
        }
    }
}
