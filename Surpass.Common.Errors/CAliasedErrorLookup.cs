/*
 * Looks up error message text for numeric codes through an injected aliasing controller and can
 * fill placeholder values into that text. A single shared instance is created lazily with
 * double-checked locking, so the controller passed on the first call is used for every later
 * lookup. Both plain lookups return the caught exception's message in place of message text if the
 * controller throws. The overload taking values fetches the text first, then formats it with the
 * invariant culture, padding missing arguments when the text has more placeholders than supplied
 * values.
 */
using System;
using System.Globalization;

namespace Surpass.Common.Errors
{
    /// <summary>
    /// Controller for looking up error messages
    /// </summary>
    public class CAliasedErrorLookup : IErrorLookup
    {
        /// <summary>
        /// Upper bound on the argument count during padding; once exceeded, the unformatted message
        /// is returned.
        /// </summary>
        private const int MaxPaddedArguments = 100;

        private static CAliasedErrorLookup instance;

        private static readonly object Padlock = new object();

        private readonly ILoggingAliasingController _aliasingController;

        protected CAliasedErrorLookup(ILoggingAliasingController aliasingController)
        {
            _aliasingController = aliasingController;
        }

        /// <summary>
        /// GetInstance
        /// </summary>
        /// <returns> CAliasedErrorLookup </returns>
        public static CAliasedErrorLookup GetInstance(ILoggingAliasingController aliasingController)
        {
            if (instance == null)
            {
                lock (Padlock)
                {
                    // Checked again inside the lock because another thread may have created the
                    // instance while this one waited.
                    if (instance == null)
                    {
                        instance = new CAliasedErrorLookup(aliasingController);
                    }
                }
            }
            return instance;
        }


        /// <summary>
        /// Error Lookup
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public string GetErrorMessage(int errorCode)
        {
            try
            {
                // An empty language string is passed when the caller gives no language.
                return this._aliasingController.GetErrorMessage(errorCode, string.Empty);
            }
            catch (Exception exception)
            {
                return exception.Message;
            }
        }

        /// <summary>
        /// Error Lookup
        /// </summary>
        /// <param name="language"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public string GetErrorMessage(string language, int errorCode)
        {
            try
            {
                return this._aliasingController.GetErrorMessage(errorCode, language);
            }
            catch (Exception exception)
            {
                return exception.Message;
            }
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
            return FormatString(this.GetErrorMessage(language, errorCode), values);
        }

        /// <summary>
        /// The format string.
        /// </summary>
        /// <param name="mainString">
        /// The main string.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        /// <returns>
        /// The System.String.
        /// </returns>
        private static string FormatString(string mainString, params object[] args)
        {
            string strErrorMessage = string.Empty;
            bool blnComplete = false;
            while (!blnComplete)
            {
                try
                {
                    strErrorMessage = String.Format(CultureInfo.InvariantCulture, mainString, args);
                    blnComplete = true;
                }
                catch (System.FormatException e)
                {
                    // Malformed braces are never fixed by padding, so this cap also ends the loop
                    // for them and returns the raw text.
                    if (args.Length > MaxPaddedArguments)
                    {
                        strErrorMessage = mainString;
                        blnComplete = true;
                        continue;
                    }
                    // Grows the argument array by one null slot per failure; for example "{0} at
                    // {2}" with one value fails twice, then formats to that value followed by " at
                    // ".
                    object[] unboundedParameters = new object[args.Length + 1];
                    for (int i = 0; i < args.Length; i++)
                        unboundedParameters[i] = args[i];
                    args = unboundedParameters;
                }
            }
            return strErrorMessage;
        }
    }
}
