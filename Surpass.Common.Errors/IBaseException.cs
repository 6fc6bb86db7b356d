/*
 * Exposes an error code, a limbo flag and a message.
 */
namespace Surpass.Common.Errors
{
    public interface IBaseException
    {
        int ErrorCode { get; }

        bool NonLimboException { get; }

        string Message { get; }
    }
}
