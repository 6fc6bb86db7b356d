/*
 * Loads an HTML file from disk. When the file's path marks it as an exam template, fills its
 * placeholder tokens with localized error text and button labels. Unified client mode swaps in the
 * communication-error and wrong-keycode messages.
 */
using System.IO;
using System.Text;
using global::SecureClient.Common.Localization;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.Utility
{
    public class HtmlTemplateGenerator : IHtmlTemplateGenerator
    {
        private readonly IConstants _constants;

        public HtmlTemplateGenerator(IConstants constants)
        {
            _constants = constants;
        }

        public bool IsTemplate(string url)
        {
            // This is a plain substring test that uses a backslash, so a path written with forward
            // slashes is not treated as a template.
            return url.Contains(@"Exam\Template");
        }

        public string GetHtml(string url)
        {
            var html = new StringBuilder(File.ReadAllText(url));

            if (!IsTemplate(url)) return html.ToString();

            var cause = _constants.UNIFIED_CLIENT_MODE ? Localization.CommunicationError : Localization.ExamLoadingFail;
            var suffix = _constants.UNIFIED_CLIENT_MODE ? Localization.WrongKeycodeSuffix : Localization.MostLikelyCumminicationError;
            html.Replace("#ErrorCause#", cause);
            html.Replace("#ErrorSuffix#", suffix);
            html.Replace("#RetryButtonLabel#", Localization.Retry);
            html.Replace("#ExitButtonLabel#", Localization.Exit);

            return html.ToString();
        }
    }
}
