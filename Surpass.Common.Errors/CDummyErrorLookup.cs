using System.Globalization;

namespace Surpass.Common.Errors
{
    /// <summary>
    /// Controller for looking up error messages
    /// </summary>
    class CDummyErrorLookup : IErrorLookup
    {

        /// <summary>
        /// Error Lookup
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public string GetErrorMessage(int errorCode)
        {
            // Invariant culture keeps the code's digits the same whatever the thread culture is.
            return errorCode.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Error Lookup
        /// </summary>
        /// <param name="language"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public string GetErrorMessage(string language, int errorCode)
        {
            // An empty language still leaves the separating space, giving " 42" for code 42.
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", language, GetErrorMessage(errorCode));
        }

        /// <summary>
        /// Error Lookup
        /// </summary>
        /// <param name="language"></param>
        /// <param name="errorCode"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public string GetErrorMessage(string language, int errorCode, params object[] values)
        {
            // The values are folded into the language slot. For example, "en", 42, ("a", "b")
            // gives "en (a,b) 42".
            return GetErrorMessage(string.Format(CultureInfo.InvariantCulture, "{0} ({1})", language, string.Join(",", values)), errorCode);
        }
    }
}
