namespace Surpass.Common.Errors
{

    /// <summary>
    /// IErrorLookup
    /// </summary>
    public interface IErrorLookup
    {

        /// <summary>
        /// GetErrorMessage
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        string GetErrorMessage(int errorCode);

        /// <summary>
        /// GetErrorMessage
        /// </summary>
        /// <param name="language"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        string GetErrorMessage(string language, int errorCode);

        /// <summary>
        /// GetErrorMessage
        /// </summary>
        /// <param name="language"></param>
        /// <param name="errorCode"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        string GetErrorMessage(string language, int errorCode, params object[] values);
    }
}
