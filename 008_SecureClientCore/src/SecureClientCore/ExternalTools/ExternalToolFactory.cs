/*
 * Builds external tool objects from a ToolSettings instance. Application tools are built directly
 * with the attachment controller. Browser-based tools first have their initial address checked,
 * then get a browser control from the supplied factory, and are then wrapped in a tool chosen by
 * ToolType. A single static converter turns source material or the settings model into JSON for
 * the viewer proxies. Address problems only log warnings and never stop a tool from being created.
 */
using System;
using System.IO;
using SecureClient.Common;
using SecureClientCore.Attachments;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Enums;
using SecureClientCore.ExternalTools.ApplicationTool;
using SecureClientCore.ExternalTools.DiagramCreator;
using SecureClientCore.ExternalTools.HtmlViewer;
using SecureClientCore.ExternalTools.ImageViewer;
using SecureClientCore.ExternalToolData;
using SecureClientCore.Local;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace SecureClientCore.ExternalTools
{
    public class ExternalToolFactory
    {
        private const string ToolTypeIsNotDocumentEditor = "Wrong ToolType in settings.ToolType: ToolType can be only DocumentEditor";

        private readonly IAttachmentController _attachmentController;

        private readonly ILogger _logger = Logger.GetInstance();
        /// <summary>
        /// Static, so one converter instance is shared by every factory instance.
        /// </summary>
        private static readonly IModelToJsonConverter ModelToJsonConverter = new ModelToJsonConverter();

        public ExternalToolFactory(IAttachmentController attachmentController)
        {
            _attachmentController = attachmentController;
        }

        public IApplicationTool CreateApplicationBasedExternalTool(ToolSettings settings)
        {
            // Any ToolType other than Application throws ArgumentException before a tool is built.
            if (settings.ToolType != ToolType.Application)
            {
                throw new ArgumentException("Wrong ToolType in settings.ToolType: ToolType can be only DocumentEditor");
            }

            return new ApplicationTool.ApplicationTool(settings, _attachmentController);
        }

        public IWebBrowserExternalTool CreateWebBrowserBasedExternalTool(ILocalExam localExam, IWebBrowserControlFactory webBrowserControlFactory, ToolSettings settings, ICommunications communications,
            IHelperMethods helperMethods, IDocumentsService documentsService)
        {
            // Only an Html media type skips the check; a null MediaType is not equal to Html, so
            // it is still checked, and InitialAddress must then be set.
            if (settings.MediaType != ExternalToolMediaType.Html)
            {
                ValidateToolAddress(settings.InitialAddress.Address);
            }

            // The control is created before the switch, with the instance logger and null as the
            // last argument, so it exists even when the default case then throws.
            var browserControl = webBrowserControlFactory.CreateBrowserControl(settings, _logger, communications, helperMethods, documentsService, null);

            switch (settings.ToolType)
            {
                case ToolType.DiagramCreator:
                    var baseDiagramCreator = new DiagramCreatorToolManager(settings.InitialData, settings.PromptForSave);
                    return new DiagramCreatorTool(browserControl, settings, baseDiagramCreator);
                case ToolType.MultipleImageViewer:
                    // InitialData is parsed as source-material XML, and its title replaces
                    // settings.Title before the tool receives the settings.
                    var sourceMaterialGroup = ExternalToolDataHelper.LoadSourceMaterialFromXML(settings.InitialData);

                    // Read from XML in tool, set title
                    settings.Title = sourceMaterialGroup.Title;

                    var imageViewerToolProxy = new ImageViewerToolProxy(ModelToJsonConverter.Convert(sourceMaterialGroup));

                    return new ImageViewerTool(browserControl, settings, imageViewerToolProxy);
                case ToolType.ExternalToolsViewer:
                    // Model and its Localisation must be set; the language code goes to the proxy
                    // alongside the model's JSON.
                    var htmlViewerToolProxy = new HtmlViewerToolProxy(ModelToJsonConverter.Convert(settings.Model), settings.Model.Localisation.LanguageCode);
                    return new HtmlViewerTool(localExam, browserControl, settings, htmlViewerToolProxy);
                default:
                    // Every other ToolType, including Application, ends up here.
                    throw new NotImplementedException(string.Format("Creating {0} not implemented in external tools factory yet", settings.ToolType));
            }
        }

        /// <summary>
        /// Each failure is only logged and control returns normally. A null address makes the Uri
        /// constructor throw ArgumentNullException. An empty string throws UriFormatException
        /// instead, so it gets the format warning. A file URI whose address string File.Exists does
        /// not find gets the missing-file warning.
        /// </summary>
        private void ValidateToolAddress(string address)
        {
            try
            {
                var uri = new Uri(address);
                if (uri.IsFile && !File.Exists(address))
                {
                    Logger.GetInstance().LogWarningInCallingMethod(string.Format("Tool InitialAddress file does not exist - '{0}'", address), "ValidateToolAddress();", "CreateWebBrowserBasedExternalTool();");
                }
            }
            catch (ArgumentNullException)
            {
                Logger.GetInstance().LogWarningInCallingMethod("Tool InitialAddress cannot be empty", "ValidateToolAddress();", "CreateWebBrowserBasedExternalTool();");
            }
            catch (UriFormatException)
            {
                Logger.GetInstance().LogWarningInCallingMethod(string.Format("Incorrect format of the tool InitialAddress: '{0}'", address), "ValidateToolAddress();", "CreateWebBrowserBasedExternalTool();");
            }
        }
    }
}
