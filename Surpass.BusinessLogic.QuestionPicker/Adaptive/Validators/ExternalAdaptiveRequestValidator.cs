/*
 * Accepts an ExternalAdaptiveRequest only if it is non-null, its Source is non-blank and matches
 * UriPattern case-insensitively, and its RequestModel passes the model validator. The model
 * validator also rejects a null model.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Validators
{
    using System.Text.RegularExpressions;
    using Models;
    using Models.Request;

    internal static class ExternalAdaptiveRequestValidator
    {
        private const string UriPattern = @"^(http|https|ftp|)\://|[a-zA-Z0-9\-\.]+\.[a-zA-Z](:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\-\._\?\,\'/\\\+&amp;%\$#\=~])*[^\.\,\)\(\s]$";

        internal static bool IsValid(this ExternalAdaptiveRequest request)
        {
            if (request == null)
            {
                return false;
            }

            var regexUrl = new Regex(UriPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);

            // The checks run in order and stop at the first failure, so the regex never runs on a
            // blank Source.
            return !string.IsNullOrWhiteSpace(request.Source)
                   && regexUrl.IsMatch(request.Source)
                   && request.RequestModel.IsValid();
        }
    }
}
