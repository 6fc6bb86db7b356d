using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Validators
{
    /// <summary>
    /// This class provides the basic structure on which custom validates
    /// will be executed. 
    /// </summary>
    internal static class ExternalAdaptiveRequestValidator
    {
        /// <summary>
        /// Verbatim string: backslashes reach the Regex engine as written, so escapes here are
        /// regex escapes.
        /// </summary>
        private const string UriPattern = @"^(http|https|ftp|)\://|[a-zA-Z0-9\-\.]+\.[a-zA-Z](:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\-\._\?\,\'/\\\+&amp;%\$#\=~])*[^\.\,\)\(\s]$";
    }
}
