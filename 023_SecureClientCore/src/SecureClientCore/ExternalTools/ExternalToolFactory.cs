/*
 * Builds external tool objects from a ToolSettings instance. Application tools are handed the
 * attachment controller given to the constructor. Web browser tools go through an advisory address
 * check, then get a browser control from the supplied factory, and are then wrapped in a class
 * chosen by settings.ToolType. The image viewer and HTML viewer paths serialize their data into a
 * proxy through one shared static converter. Unsupported tool types throw NotImplementedException
 * only after the browser control has already been created.
 */
using System;
using CefSharp;
using CefSharp.WinForms;
using SecureClient.Common;
using SecureClientCore.ExternalTools.ApplicationTool;
using SecureClientCore.ExternalTools.DiagramCreator;
using SecureClientCore.ExternalTools.HtmlViewer;
using SecureClientCore.ExternalTools.ImageViewer;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using Surpass.Common.Utility.Xml;
using HtmlViewerTool = SecureClientCore.ExternalTools.HtmlViewer.HtmlViewerTool;
using System.IO;
using SecureClientCore.Enums;
using SecureClientCore.ExternalToolData;
using SecureClientCore.Model;
using SecureClientCore.StyleProfile;

namespace SecureClientCore.ExternalTools
{
    public class ExternalToolFactory
    {
        #region Private Fields

        private const string ToolTypeIsNotDocumentEditor = "Wrong ToolType in settings.ToolType: ToolType can be only DocumentEditor";

        /// <summary>
        /// Static, so every factory instance shares one converter; the image viewer and HTML viewer
        /// branches use it to turn models into JSON for their proxies.
        /// </summary>
        private static readonly IModelToJsonConverter ModelToJsonConverter = new ModelToJsonConverter();

        /// <summary>
        /// Passed unchanged into every application tool this factory creates.
        /// </summary>
        private readonly SecureClientCore.Attachments.IAttachmentController _attachmentController;

        /// <summary>
        /// Obtained once per factory; used for address warnings and also handed to the browser
        /// control factory.
        /// </summary>
        private readonly ILogger _logger = SecureClientCore.Logging.Logger.GetInstance();

        #endregion Private Fields

        #region Public Constructors

        public ExternalToolFactory(SecureClientCore.Attachments.IAttachmentController attachmentController)
        {
            _attachmentController = attachmentController;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Creates the application based external tool.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">Wrong ToolType in settings.ToolType</exception>
        public ApplicationTool.IApplicationTool CreateApplicationBasedExternalTool(ToolSettings settings)
        {
            // Only ToolType.Application is accepted; any other value throws before a tool is
            // constructed.
            if (settings.ToolType != ToolType.Application)
                throw new ArgumentException("Wrong ToolType in settings.ToolType");

            return new ApplicationTool.ApplicationTool(settings, this._attachmentController);
        }

        /// <summary>
        /// Creates the web browser based external tool.
        /// </summary>
        /// <param name="webBrowserControlFactory">The web browser control factory.</param>
        /// <param name="settings">The tool settings.</param>
        /// <param name="communications">Server communications instance</param>
        /// <param name="helperMethods"></param>
        /// <param name="documentsService"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">Wrong ToolType in settings.ToolType</exception>
        public IWebBrowserExternalTool CreateWebBrowserBasedExternalTool(SecureClientCore.Local.ILocalExam localExam,
                                                                         IWebBrowserControlFactory webBrowserControlFactory,
                                                                         ToolSettings settings,
                                                                         ICommunications communications,
                                                                         SecureClientCore.Utility.IHelperMethods helperMethods,
                                                                         SecureClientCore.Data.Services.Documents.IDocumentsService documentsService)
        {
            // MediaType is nullable, so a null media type also differs from Web and runs the
            // check. The check only logs, so creation carries on even with a bad address.
            if (settings.MediaType != ExternalToolMediaType.Web)
            {
                this.EnsureUrlIsInRightFormat(settings.InitialAddress.Address);
            }

            // The control is created before the tool type is examined, with null as the last
            // argument.
            var webBrowserControl = webBrowserControlFactory.CreateBrowserControl(
                                                                                  settings,
                                                                                  this._logger,
                                                                                  communications,
                                                                                  helperMethods,
                                                                                  documentsService,
                                                                                  null
                                                                                 );

            switch (settings.ToolType)
            {
                case ToolType.MultipleImageViewer:
                    // InitialData is parsed as XML into a source material group, which is then
                    // converted to JSON for the proxy.
                    var sourceMaterialGroup = ExternalToolDataHelper.LoadSourceMaterialFromXML(settings.InitialData);

                    ImageViewerToolProxy imageViewerToolProxy =
                        new ImageViewerToolProxy(ModelToJsonConverter.Convert(sourceMaterialGroup));

                    // This changes the caller's settings object, so the new title is seen by the
                    // tool and by anyone else holding the same settings.
                    settings.Title = sourceMaterialGroup.Title;
                    
                    return new ImageViewerTool(webBrowserControl, settings, imageViewerToolProxy);

                case ToolType.DiagramCreator:
                    // The diagram creator receives the raw InitialData string and the
                    // PromptForSave flag instead of JSON.
                    var diagramCreatorToolManager = new DiagramCreatorToolManager(settings.InitialData,
                                                                                  settings.PromptForSave);

                    return new DiagramCreatorTool(webBrowserControl, settings,diagramCreatorToolManager);

                case ToolType.ExternalToolsViewer:

                    // settings.Model and its Localisation must be non-null here, because both the
                    // JSON and the language code are read from them.
                    HtmlViewerToolProxy htmlViewerToolProxy =
                        new HtmlViewerToolProxy(ModelToJsonConverter.Convert(settings.Model),
                                                settings.Model.Localisation.LanguageCode);

                    // Of the three tool types, only the HTML viewer receives the local exam.
                    return new HtmlViewerTool(localExam, webBrowserControl, settings, htmlViewerToolProxy);


                default: throw new NotImplementedException(
                                                           $"Hey Dana, this ToolType ({settings.ToolType}) ain't implemented!");
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Checking is advisory: each failure is logged as a warning under the factory's name, and
        /// nothing is thrown to the caller.
        /// </summary>
        private void EnsureUrlIsInRightFormat(string url)
        {
            try
            {
                var fileUri = new Uri(url);
                // Only file URIs are checked for existence. For example, an http address parses
                // and passes without a warning. The existence test uses the original url string.
                if (fileUri.IsFile)
                {
                    if (!System.IO.File.Exists(url))
                    {
                        _logger.LogWarningInCallingMethod(
                                                          $"External tool url is invalid as it points to a path which doesn't exist on this computer: {url}",
                                                          $"{nameof(ExternalToolFactory)}");
                    }
                }
            }
            catch (ArgumentNullException)
            {
                // A null address makes the Uri constructor throw ArgumentNullException, which is
                // handled here.
                _logger.LogWarningInCallingMethod(
                                                  $"External tool url is null and hasn't been entered correctly in the style profile",
                                                  $"{nameof(ExternalToolFactory)}");
            }
            catch (UriFormatException)
            {
                // Relative paths or malformed strings such as "abc" make the Uri constructor throw
                // UriFormatException.
                _logger.LogWarningInCallingMethod(
                                                  $"External tool url is invalid and hasn't been entered correctly in the style profile: {url}",
                                                  $"{nameof(ExternalToolFactory)}");
            }
        }

        #endregion Private Methods
    }
}
