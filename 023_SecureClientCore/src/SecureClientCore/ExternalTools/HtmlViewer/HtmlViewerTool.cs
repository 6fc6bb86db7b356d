/*
 * Hosts an HTML viewer inside the browser control for notes, source material, accommodations and
 * course content. The constructor exposes the proxy to page script, forwards the proxy's PDF
 * selection events, and hooks address changes and exam style changes. RefreshData chooses how to
 * load each media type: it either pushes JSON through the proxy or navigates the browser. Theme
 * CSS from the exam's style profile is injected as a style element when the address changes or the
 * style setting changes, but only for the media types in _htmlSmMediaTypes.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;
using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SecureClientCore.Enums;
using SecureClientCore.Local;
using SecureClientCore.StyleProfile;

namespace SecureClientCore.ExternalTools.HtmlViewer
{
    public class HtmlViewerTool : WebBrowserBasedExternalTool
    {
        private readonly ExternalToolMediaType?[] _htmlSmMediaTypes;
        private readonly ILocalExam _localExam;

        private readonly IHtmlViewerToolProxy HtmlViewerToolProxy;

        public HtmlViewerTool(ILocalExam localExam, IWebBrowserControl webBrowserControl, ToolSettings settings,
                              IHtmlViewerToolProxy htmlViewerToolProxy)
            : base(webBrowserControl, settings)
        {
            _localExam = localExam;
            HtmlViewerToolProxy = htmlViewerToolProxy;
            // The media types shown in the HTML source material viewer, which takes the exam's styles.
            _htmlSmMediaTypes = new ExternalToolMediaType?[]
            {
                ExternalToolMediaType.Source, ExternalToolMediaType.Accommodations, ExternalToolMediaType.CourseContent
            };

            // Page script reaches the proxy under the name htmlViewerToolProxy.
            WebBrowserControl.RegisterJsObject("htmlViewerToolProxy", htmlViewerToolProxy);
            HtmlViewerToolProxy.PdfFileSelectionChangedEvent += OnPdfFileSelectionChanged;
            WebBrowserControl.AddressChanged += ChromiumWebBrowserOnLoadingStateChanged;
            if (_localExam != null)
            {
                _localExam.StyleSettingChanged += OnToolCallback;
            }
        }

        public override void RefreshData(ToolSettings settings, bool mediaTypeChanged)
        {
            // A null media type leaves the browser as it is, and media types the switch does not
            // handle are ignored as well.
            if (settings.MediaType == null)
                return;

            switch (settings.MediaType.Value)
            {
                case ExternalToolMediaType.Note:
                    // The model is stored in the proxy as indented JSON. When the view is kept,
                    // that JSON text is spliced straight into the loadData call as a script
                    // literal.
                    HtmlViewerToolProxy.SetData(JsonConvert.SerializeObject(settings.Model, Formatting.Indented));

                    if (mediaTypeChanged)
                        WebBrowserControl.Navigate(settings.InitialAddress);
                    else
                        WebBrowserControl.EvaluateScriptAsync($"loadData({HtmlViewerToolProxy.GetData()});");
                    break;
                case ExternalToolMediaType.Source:
                    // Only exactly one content item is accepted, so zero items or two items both
                    // reach the exception.
                    if (settings.Model.Content.Count == 1)
                    {
                        WebBrowserControl.UpdateSourceMaterialWhitelistAndHomeAddress(settings);

                        if (!settings.IsHtmlResilience)
                            WebBrowserControl.LoadHtmlSourceMaterial(new ToolAddress(
                                settings.Model.Content[0].PathUri.ToString(),
                                settings.Model.Content[0].Label));
                        else
                            WebBrowserControl.Navigate(settings.InitialAddress);
                    }
                    else
                    {
                        throw new Exception("When loading source material, the model may only contain one file.");
                    }

                    break;
                case ExternalToolMediaType.Accommodations:
                case ExternalToolMediaType.CourseContent:
                    WebBrowserControl.Navigate(settings.InitialAddress);
                    break;
            }
        }

        public override bool ShouldBeReused(ToolSettings newSettings)
        {
            // Reuse is refused whenever the new settings are source material and either side has
            // whitelist URLs. For DisplayMedia the media type must also match: with equal tool and
            // view types, Note followed by Note is reused, but Note followed by Source is not.
            if (Equals(newSettings))
                return false;

            var toolTypeMatch = Settings.ToolType == newSettings.ToolType;
            var viewTypeMatch = Settings.ViewType == newSettings.ViewType;
            var mediaTypeMatch = Settings.MediaType == newSettings.MediaType;

            if (Settings.ToolType != ToolType.DisplayMedia)
                return toolTypeMatch && viewTypeMatch;

            return toolTypeMatch && viewTypeMatch && mediaTypeMatch;
        }

        /// <summary>
        /// This is not general equality. It is true only when the new settings are Source and
        /// either the current or the new settings have whitelist URLs.
        /// </summary>
        private bool Equals(ToolSettings a)
        {
            var isEqual = a.MediaType == ExternalToolMediaType.Source &&
                          (a.WhitelistUrls != null || Settings.WhitelistUrls != null);

            return isEqual;
        }

        private void OnPdfFileSelectionChanged(int i)
        {
            RaiseToolPdfFileSelectionChangeEvent(i);
        }

        private void OnToolCallback(object sender, string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                var styleSettings = new JavaScriptSerializer().Deserialize<StyleSettings>(data);

                // Send styles into the HTML SM viewer.
                if (!string.IsNullOrWhiteSpace(styleSettings.ThemeCss) &&
                    WebBrowserControl.BrowserLoaded &&
                    _htmlSmMediaTypes.Contains(Settings.MediaType))
                    SetStyleSheet(styleSettings.ThemeCss);
            }

            // Non-empty data is reparsed and written without indentation so it fits in one script
            // call. Null or empty data produces OnToolCallback() with no argument.
            var callbackArgument = string.IsNullOrEmpty(data)
                ? data
                : JToken.Parse(data).ToString(Formatting.None);

            WebBrowserControl.EvaluateScriptAsync($"OnToolCallback({callbackArgument});");
        }

        private void SetStyleSheet(string cssStyles)
        {
            // Double quotes inside url(...) are changed to single quotes. The whole CSS is then
            // serialized as a JSON string, which is also a valid JavaScript string literal.
            var cssLiteral = JsonConvert.SerializeObject(
                cssStyles.Replace("url(\"", "url('").Replace("\")", "')").Replace("url(\\\"", "url('"));

            var javaScript = "const style = document.createElement('style');" +
                    $"style.innerHTML = {cssLiteral};" +
                    "document.head.appendChild(style);"
                ;

            WebBrowserControl.EvaluateScriptAsync(javaScript);
        }

        private void ChromiumWebBrowserOnLoadingStateChanged(object sender, EventArgs eventArgs)
        {
            // Runs on every address change, so the theme is reapplied to each newly loaded page
            // under the same conditions as in OnToolCallback.
            if (_localExam.StyleProfileManifest == null)
                return;

            // Send styles into the HTML SM viewer.
            if (!string.IsNullOrWhiteSpace(_localExam.StyleProfileManifest.Styles.ThemeCss) &&
                WebBrowserControl.BrowserLoaded &&
                _htmlSmMediaTypes.Contains(Settings.MediaType))
                SetStyleSheet(_localExam.StyleProfileManifest.Styles.ThemeCss);
        }
    }
}
