/*
 * Turns XML payloads for external tools into model objects and answers quick questions about them.
 * LoadSourceMaterialFromXML reads a source material list with LINQ to XML. BuildExternalToolModel
 * and IsDocumentEditorToolType both deserialize PdfViewerData through one shared
 * DataContractSerializer in DeserializePdfViewerData. ContainsTools only checks whether the text
 * parses as XML and holds a file element. Empty or invalid input is reported as a CCoreException
 * with ExternalToolPreLaunchDataInvalid, except in ContainsTools, which returns false instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using SecureClientCore.DocumentLauncher.Viewers;
using SecureClientCore.Exceptions;
using SecureClientCore.ExternalTools;
using SecureClientCore.Logging;
using SecureClientCore.Model;
using SecureClientCore.Model.ExternalTool;
using SecureClientCore.Model.Html;
using SecureClientCore.Utility;

namespace SecureClientCore.ExternalToolData
{
    public static class ExternalToolDataHelper
    {
        /// <summary>
        /// Built once for the PdfViewerData type and reused by every call to
        /// DeserializePdfViewerData.
        /// </summary>
        private static readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(PdfViewerData));

        public static SourceMaterialGroup LoadSourceMaterialFromXML(string sourceMaterialXML)
        {
            if (string.IsNullOrEmpty(sourceMaterialXML))
                throw new CCoreException("No XML", EErrorCodes.ExternalToolPreLaunchDataInvalid);

            try
            {
                var hotSpotTools = new List<SourceMaterial>();
                string showControlsLabel = null;
                string hideControlsLabel = null;

                var xDoc = XDocument.Parse(sourceMaterialXML);

                // Both element names are searched at any depth, so the XML passes this check even
                // when sourceMaterial is not nested inside sourceMaterials.
                if (!xDoc.Descendants("sourceMaterials").Any() || !xDoc.Descendants("sourceMaterial").Any())
                    throw new CCoreException("Invalid XML", EErrorCodes.ExternalToolPreLaunchDataInvalid);

                // Takes the first title element anywhere in the document, possibly one nested deep
                // inside; with no title element the title is an empty string.
                var title = xDoc.Descendants("title").FirstOrDefault();
                var titleText = title != null ? title.Value : string.Empty;

                // Only blocks whose showControlsLang is exactly en-GB are read. When several
                // blocks match, the last one overwrites the earlier labels, and with no match both
                // labels stay null.
                xDoc.Descendants("toolControlsLabels").ToList().ForEach(x =>
                {
                    var showControlsLang = x.Element("showControlsLang");
                    if (showControlsLang?.Value == "en-GB")
                    {
                        var labelShow = x.Element("showControlsLabel");
                        if (labelShow != null)
                        {
                            showControlsLabel = labelShow.Value;
                        }
                    }
                    if (showControlsLang?.Value == "en-GB")
                    {
                        var labelHide = x.Element("hideControlsLabel");
                        if (labelHide != null)
                        {
                            hideControlsLabel = labelHide.Value;
                        }
                    }
                });

                xDoc.Descendants("sourceMaterial").ToList().ForEach(x =>
                {
                    var name = x.GetAttributeValue<string>("name");
                    var src = x.GetAttributeValue<string>("src");
                    // A missing or whitespace-only alt falls back to the name; an entry lacking
                    // name or src is dropped without any error.
                    string alt = x.GetAttributeValue<string>("alt");

                    if (string.IsNullOrWhiteSpace(alt))
                        alt = name;


                    if (name != null && src != null)
                    {
                        hotSpotTools.Add(
                        new SourceMaterial
                        {
                            Name = name,
                            Url = src,
                            Alt = alt
                        });
                    }
                });

                var sourceMaterialGroup = new SourceMaterialGroup
                {
                    SourceMaterials = hotSpotTools.OrderBy(x => x.Name),
                    Title = titleText,
                    HideControlsLabel = hideControlsLabel,
                    ShowControlsLabel = showControlsLabel
                };
                return sourceMaterialGroup;
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "Cannot create image hot spots", "ExternalToolDataHelper");
                throw new CCoreException(e.InnerException, EErrorCodes.ExternalToolPreLaunchDataInvalid);
            }

        }

        /// <summary>
        /// Builds an <see cref="ExternalToolModel"/> from <see cref="ToolSettings"/>.
        /// </summary>
        public static ExternalToolModel BuildExternalToolModel(ToolSettings settings)
        {
            if (settings == null) throw new ArgumentNullException("settings");

            // Null or empty InitialData skips straight to the final throw.
            bool isInitialDataEmpty = string.IsNullOrEmpty(settings.InitialData);

            if (!isInitialDataEmpty)
            {
                var data = DeserializePdfViewerData(settings.InitialData);
                if (data.Files.Count > 0)
                {
                    // Collapses entries with the same FileName and Label to one. Within each
                    // group, Selected sorts descending, so true comes before false, which comes
                    // before null; ties go to the lowest Order. For example, a pair with Selected
                    // true at Order 5 and Selected null at Order 1 keeps the Order 5 entry.
                    data.Files = data.Files.GroupBy(x => new { x.FileName, x.Label })
                                           .Select(x =>
                                                       x.OrderByDescending(e => e.Selected)
                                                        .ThenBy(o => o.Order)
                                                        .FirstOrDefault()
                                                   ).ToList();

                    var model = new ExternalToolModel(data.Files)
                    {
                        Style = new ExternalToolStyle(
                            settings.StyleProfileManifest.Styles.HeaderFooterColourBackground,
                            settings.StyleProfileManifest.Styles.HeaderFooterColourText,
                            settings.StyleProfileManifest.Styles.PrimaryButtonColourBackground,
                            settings.StyleProfileManifest.Styles.PrimaryButtonColourText),
                        Localisation = data.Localisation,
                        AutoLaunched = data.AutoLaunched,
                        AutoLaunchContent = data.AutoLaunchContent,
                        SearchEnabled = data.SearchEnabled,
                        SourceMaterialBrowserNavigationShown = data.SourceMaterialBrowserNavigationShown,
                        IsSourceMaterialCloseEnabled = data.IsSourceMaterialCloseEnabled,
                    };

                    // Colour preferences replace the style profile: the background colour serves
                    // both the header/footer and the primary button background, and the foreground
                    // colour serves both text colours.
                    if (data.ColourPreferences != null)
                    {
                        model.Style = new ExternalToolStyle(data.ColourPreferences.BackgroundColour,
                                    data.ColourPreferences.ForegroundColour,
                                    data.ColourPreferences.BackgroundColour,
                                    data.ColourPreferences.ForegroundColour);
                    }

                    // These writes mutate the caller's settings object. LabelName comes from the
                    // first content entry whose FileName equals ContentFileName, compared with
                    // case-sensitive Equals.
                    settings.ContentFileName = model.ContentFileName;
                    settings.LabelName = string.IsNullOrEmpty(settings.ContentFileName)
                                             ? string.Empty
                                             : model.Content.First(x => x.FileName.Equals(settings.ContentFileName)).Label;

                    // Joins file names in Order, marking selected files with a trailing "<". For
                    // example, a.pdf at Order 2 that is selected and b.pdf at Order 1 give
                    // "b.pdf-a.pdf<".
                    settings.AllContentFileNames = string.Join("-", model.Content.OrderBy(x => x.Order).Select(x => x.FileName + (x.Selected.HasValue && x.Selected.Value ? "<" : string.Empty)));

                    return model;
                }

                throw new CCoreException("No content in this configuration", EErrorCodes.ExternalToolPreLaunchDataInvalid);
            }
            throw new CCoreException("No initial data setup for this initial data type", EErrorCodes.ExternalToolPreLaunchDataInvalid);

        }

        public static bool ContainsTools(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
                return false;

            // Every load failure is logged as a warning and reported as false rather than thrown.
            var xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(data);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogWarning("Not xml. Did not contain tools. Message: " + ex.Message, "ExternalToolLauncher", "TriggerButton", 1044);
                return false;
            }

            // The XPath //file matches a file element at any depth, and a single match is enough
            // to answer true.
            var selectNodes = xmlDoc.SelectSingleNode("//file");
            return selectNodes != null;
        }

        private static PdfViewerData DeserializePdfViewerData(string a)
        {
            try
            {
                // The as cast turns a root object of another type into null.
                // SerializationException is logged and rewrapped with the pre-launch error code.
                return _serializer.ReadObject(XmlReader.Create(new StringReader(a))) as PdfViewerData;
            }
            catch (SerializationException ex)
            {
                Logger.GetInstance().LogError(ex.Message, "ExternalToolDataHelper", "DeserializePdfViewerData");
                throw new CCoreException(ex, EErrorCodes.ExternalToolPreLaunchDataInvalid);        
            }
        }

        /// <summary>
        /// Used to determine if the xml passed in contains files of type <see cref="ExternalToolType.DocumentEditor"/> aka evisen.
        /// With these files we need to update the define the file with a .url extension as a web browser as that is whats required by evisen.
        /// </summary>
        /// <param name="data">Xml passed to be deseralized.</param>
        /// <returns><see cref="true"/> if file is an evisen file else <see cref="false"/>.</returns>
        public static bool IsDocumentEditorToolType(string data)
        {
            var files = DeserializePdfViewerData(data).Files;

            // Only the first file explicitly marked Selected is examined; when no file is selected
            // the answer is false.
            var defaultFile = files.FirstOrDefault(e => e.Selected == true);

            if (defaultFile == null) return false;

            var ext = defaultFile.GetExternalToolFileExtention();

            // The extension is compared exactly as GetExternalToolFileExtention returns it,
            // against .url, .htm and .html.
            if (ext == ".url" || ext == ".htm" || ext == ".html")
                return true;

            return false;
        }
    }
}
