/*
 * Delegate taking one value plus one ref argument the callee may overwrite.
 */
namespace SecureClientCore.Utility.ExecutionWithRetries
{
    public delegate TResult FuncFirstInputSecondByRef<T1, T2, TResult>(T1 firstInput, ref T2 secondByRef);
}
