/*
 * Runs a browser-hosted viewer for HTML data and for source material. RefreshData picks the
 * loading path from the media type: HTML data is serialized into the proxy and then either loaded
 * by navigation or pushed into the open page, while source material is navigated to or loaded
 * directly. ShouldBeReused decides whether an open viewer can take new settings in place. Style
 * changes and address changes both inject a theme stylesheet through script, but only once the
 * browser has loaded and only for media types in _htmlSmMediaTypes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using SecureClientCore.Collections;
using SecureClientCore.Enums;
using SecureClientCore.Local;
using SecureClientCore.Renderer;
using SecureClientCore.StyleProfile;

namespace SecureClientCore.ExternalTools.HtmlViewer
{
    public class HtmlViewerTool : WebBrowserBasedExternalTool
    {
        private readonly ExternalToolMediaType?[] _htmlSmMediaTypes;
        private readonly ILocalExam _localExam;

        private readonly IHtmlViewerToolProxy HtmlViewerToolProxy;

        public override void RefreshData(ToolSettings settings, bool mediaTypeChanged)
        {
            // With no media type nothing is refreshed, and media types without a case below are
            // ignored the same way.
            if (settings.MediaType == null)
                return;

            switch (settings.MediaType)
            {
                case ExternalToolMediaType.Html:
                    HtmlViewerToolProxy.SetData(JsonConvert.SerializeObject(settings.Model, Formatting.Indented));
                    // A changed media type needs a fresh page load. Otherwise the page is already
                    // running, and the new JSON is passed as a literal argument to
                    // externalApp.setData.
                    if (mediaTypeChanged)
                    {
                        WebBrowserControl.Navigate(settings.InitialAddress);
                    }
                    else
                    {
                        WebBrowserControl.EvaluateScriptAsync(string.Format("externalApp.setData({0});", HtmlViewerToolProxy.GetData()));
                    }
                    break;
                case ExternalToolMediaType.SourceMaterialHtml:
                    // Exactly one content item is accepted: zero or two items both throw before
                    // the browser is touched.
                    if (settings.Model.Content.Count != 1)
                        throw new Exception("SourceMaterial tools only support a single source-material.");

                    // The whitelist and home address are updated before either branch loads
                    // anything.
                    WebBrowserControl.UpdateSourceMaterialWhitelistAndHomeAddress(settings);

                    if (settings.IsHtmlResilience)
                    {
                        WebBrowserControl.Navigate(settings.InitialAddress);
                    }
                    else
                    {
                        WebBrowserControl.LoadHtmlSourceMaterial(new ToolAddress(settings.Model.Content[0].PathUri.ToString(), settings.Model.Content[0].Label));
                    }

                    break;

                case ExternalToolMediaType.SourceMaterialPdf:
                case ExternalToolMediaType.SourceMaterialImage:
                    WebBrowserControl.Navigate(settings.InitialAddress);
                    break;
            }
        }

        public override bool ShouldBeReused(ToolSettings newSettings)
        {
            // A browser that needs a reset is never reused, whatever its tool and view types.
            var shouldResetBrowser = ShouldResetBrowser(newSettings);

            if (shouldResetBrowser)
                return false;

            var sameToolType = Settings.ToolType == newSettings.ToolType;
            var sameView = Settings.ViewType == newSettings.ViewType;
            var shouldReuse = sameToolType && sameView;

            if (Settings.ToolType != ToolType.HtmlViewer)
                return shouldReuse;

            return shouldReuse && Settings.MediaType == newSettings.MediaType;
        }

        private bool ShouldResetBrowser(ToolSettings newSettings)
        {
            var mediaType = newSettings.MediaType;
            // A reset is needed only for image source material when either the old or the new
            // settings carry a whitelist. An image with no whitelist on either side can be reused.
            return mediaType == ExternalToolMediaType.SourceMaterialImage
                && (newSettings.WhitelistUrls != null
                || Settings.WhitelistUrls != null);
        }

        private void pdfFileSelectionChanged(int selectedPdfFileOrder)
        {
            RaiseToolPdfFileSelectionChangeEvent(selectedPdfFileOrder);
        }

        private void OnLocalExamStyleSettingChanged(object sender, string styleSettingsString)
        {
            if (!string.IsNullOrEmpty(styleSettingsString))
            {
                var styleSettings = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<StyleSettings>(styleSettingsString);

                // The theme is applied only when the deserialized ThemeCss is non-blank, but
                // setStyles below runs either way.
                if (!string.IsNullOrWhiteSpace(styleSettings.ThemeCss) && WebBrowserControl.BrowserLoaded && _htmlSmMediaTypes.Contains(Settings.MediaType))
                    ApplyThemeCss(styleSettings.ThemeCss);
            }

            WebBrowserControl.EvaluateScriptAsync(string.Format("externalApp.setStyles({0});", styleSettingsString));
        }

        private void ApplyThemeCss(string themeCss)
        {
            // The path is normalized for use as a URL: "C:\My Themes\a+b.css" becomes
            // "C:/My%20Themes/a%2Bb.css". The script also turns off text selection.
            var newScriptString =
                "document.body.style.webkitUserSelect='none'; " + "var head  = document.getElementsByTagName('head')[0];" +
                "var link  = document.createElement('link');" + "link.rel  = 'stylesheet';" +
                "link.type = 'text/css';" + "link.href = '" + themeCss.Replace("\\", "/").Replace(@" ", "%20").Replace("+", "%2B") + "';" +
                "link.media = 'all';" + "head.appendChild(link);" + "document.body.style.MozUserSelect = \"none\"";

            WebBrowserControl.EvaluateScriptAsync(newScriptString);
        }

        private void OnBrowserAddressChanged(object sender, EventArgs e)
        {
            // The link is reinjected after each address change, because an injected element lives
            // only in the document that received it.
            if (_localExam.StyleProfileManifest != null)
            {
                if (!string.IsNullOrWhiteSpace(_localExam.StyleProfileManifest.Styles.ThemeCss) && WebBrowserControl.BrowserLoaded && _htmlSmMediaTypes.Contains(Settings.MediaType))
                    ApplyThemeCss(_localExam.StyleProfileManifest.Styles.ThemeCss);
            }
        }
    }
}
