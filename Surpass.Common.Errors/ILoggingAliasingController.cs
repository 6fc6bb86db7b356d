using Surpass.Common.Errors;

namespace Surpass.Common.Errors
{

    /// <summary>
    /// Interface for retrieving error details from external source
    /// </summary>
    public interface ILoggingAliasingController
    {

        /// <summary>
        /// GetErrorMessage
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        string GetErrorMessage(int errorCode, string language);
    }
}
