/*
 * The abstract base for handler outcomes; only subclasses can construct it.
 */
namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers.Results
{
    public abstract class ProcessResult
    {
        protected ProcessResult()
        { }
    }
}
