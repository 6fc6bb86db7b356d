/*
 * Marks drag-and-drop matrix cells as plain, zero or concurrent zero.
 */
namespace Surpass.BusinessLogic.Marking.Utility.CalculateHelpers
{
    internal enum DragAndDropMatrixCellType
    {
        None = 0,
        Zero,
        ConcurrentZero
    }
}
