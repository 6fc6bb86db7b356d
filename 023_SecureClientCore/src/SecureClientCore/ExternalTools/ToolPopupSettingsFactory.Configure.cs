using System.Linq;
using SecureClientCore.Enums;
using SecureClientCore.ExternalToolData;

namespace SecureClientCore.ExternalTools
{
    public static partial class ToolPopupSettingsFactory
    {
        private const string DiagramCreatorPage = "DiagramCreator.html";
        private const string ImageViewerPage = "ImageViewer.html";
        private const string ExternalToolsViewerPage = "ExternalToolsViewer.html";
        private const string CsvExtension = ".csv";

        /// <summary>
        /// The page the tool opens and how it is shown. The tools viewer shows the selected file of the tool
        /// data (settings.InitialData): a web page (.urls: address and whitelist from the file), HTML source
        /// material (whitelist from its links), a PDF, a CSV or an office document.
        /// </summary>
        private static void ConfigureSettingsByToolType(ToolType toolType, bool isUsingSplitContainer, ToolSettings settings)
        {
            switch (toolType)
            {
                case ToolType.DiagramCreator:
                    settings.InitialAddress = new ToolAddress(diagramCreatorRelativePath + DiagramCreatorPage, settings.Title);
                    settings.ViewType = ExternalToolViewType.Popup;
                    SetSizeSettingsForAssignmentTool(settings);
                    break;

                case ToolType.MultipleImageViewer:
                    settings.InitialAddress = new ToolAddress(imageViewerRelativePath + ImageViewerPage, settings.Title);
                    settings.ViewType = ExternalToolViewType.Popup;
                    settings.MediaType = ExternalToolMediaType.Image;
                    break;

                case ToolType.ExternalToolsViewer:
                case ToolType.DocumentEditor:
                    settings.Model = ExternalToolDataHelper.BuildExternalToolModel(settings);
                    settings.ViewType = isUsingSplitContainer ? ExternalToolViewType.Docked : ExternalToolViewType.Popup;
                    settings.IsSourceMaterialCloseEnabled = settings.Model.IsSourceMaterialCloseEnabled;
                    settings.IsBrowserNavigationShown = settings.Model.SourceMaterialBrowserNavigationShown;
                    settings.InitialAddress = new ToolAddress(externalToolsViewerPath + ExternalToolsViewerPage, settings.LabelName);

                    var file = settings.Model.Content.FirstOrDefault(f => f.FileName == settings.ContentFileName);
                    switch (file?.GetExternalToolFileExtention())
                    {
                        case UrlsExtension:
                            settings.MediaType = ExternalToolMediaType.Web;
                            settings.EnableBrowserNavigation = true;
                            SetInfoFromUrlsFile(settings, file);
                            break;
                        case HtmlExtension:
                        case HtmlPackageExtension:
                            settings.MediaType = ExternalToolMediaType.Source;
                            SetInfoFromHtmlFile(settings, file);
                            break;
                        case PdfExtension:
                            settings.MediaType = ExternalToolMediaType.Pdf;
                            break;
                        case CsvExtension:
                            settings.MediaType = ExternalToolMediaType.Csv;
                            break;
                        case DocExtension:
                        case DocxExtension:
                        case XlsxExtension:
                            settings.MediaType = ExternalToolMediaType.OfficeDocument;
                            break;
                        default:
                            settings.MediaType = ExternalToolMediaType.Note;
                            break;
                    }

                    break;
            }
        }
    }
}
