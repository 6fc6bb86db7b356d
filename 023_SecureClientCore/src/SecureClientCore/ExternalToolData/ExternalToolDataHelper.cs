/*
 * Turns external-tool and source-material payloads into model objects. LoadSourceMaterialFromXML
 * reads control labels, hotspot entries and a title from source-material XML into a
 * SourceMaterialGroup. BuildExternalToolModel deserializes the settings' InitialData as
 * PdfViewerData, drops duplicate files and builds an ExternalToolModel, then writes content-file
 * details back into the same settings object. ContainsTools and IsDocumentEditorToolType answer
 * yes/no questions about raw data strings. Both PdfViewerData readers go through one private
 * helper and a single shared serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using SecureClientCore.Logging;
using SecureClientCore.Model;
using SecureClientCore.Model.ExternalTool;
using SecureClientCore.ExternalTools;
using SecureClientCore.Utility;
using Surpass.Common.Model;

namespace SecureClientCore.ExternalToolData
{
    public static class ExternalToolDataHelper
    {
        /// <summary>
        /// Built once for the class and reused by every DeserializePdfViewerData call.
        /// </summary>
        private static readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(PdfViewerData));

        public static SourceMaterialGroup LoadSourceMaterialFromXML(string sourceMaterialXML)
        {
            if (string.IsNullOrEmpty(sourceMaterialXML))
            {
                throw new CCoreException("Source material XML is null or empty.", EErrorCodes.InvalidParameter);
            }

            // These defaults stay in effect when no controls element supplies a label.
            string showControlsLabel = "Show Controls";
            string hideControlsLabel = "Hide Controls";
            List<SourceMaterial> hotSpotTools;

            try
            {
                hotSpotTools = new List<SourceMaterial>();

                XDocument sourceMaterialDoc = XDocument.Parse(sourceMaterialXML);

                // A sourcematerialunit and at least one hotspots element are required; this
                // CCoreException is not an XmlException, so the catch below lets it pass
                // unchanged.
                if (!sourceMaterialDoc.Descendants("sourcematerialunit").Any() || !sourceMaterialDoc.Descendants("hotspots").Any())
                {
                    throw new CCoreException("Invalid Source Material XML or no source material to display.", EErrorCodes.InvalidParameter);
                }

                // A controls element with display "1" sets the show label and one with display "0"
                // sets the hide label; when several match, the last in document order wins.
                sourceMaterialDoc.Descendants("controls").ToList().ForEach(t =>
                {
                    XElement displayElement = t.Element("display");

                    if (displayElement != null && displayElement.Value == "1")
                    {
                        XElement labelElement = t.Element("label");

                        if (labelElement != null)
                        {
                            showControlsLabel = labelElement.Value;
                        }
                    }

                    // Any display value other than "0", including a missing one, ends processing
                    // of this element here.
                    if (displayElement == null || displayElement.Value != "0")
                    {
                        return;
                    }

                    XElement hideLabelElement = t.Element("label");

                    if (hideLabelElement != null)
                    {
                        hideControlsLabel = hideLabelElement.Value;
                    }
                });

                // Each hotspots element yields one SourceMaterial; a blank alt falls back to name,
                // and elements lacking name or url are skipped.
                sourceMaterialDoc.Descendants("hotspots").ToList().ForEach(t =>
                {
                    string name = t.GetAttributeValue<string>("name", null);

                    string alt = t.GetAttributeValue<string>("alt", null);

                    string url = t.GetAttributeValue<string>("url", null);

                    if (string.IsNullOrWhiteSpace(alt))
                    {
                        alt = name;
                    }

                    if (name == null || url == null)
                    {
                        return;
                    }

                    hotSpotTools.Add(new SourceMaterial { Name = name, Url = url, Alt = alt });
                });

                // XElement.Value concatenates all descendant text of the first sourcematerialunit,
                // whose presence was checked above.
                string sourceMaterialGroupTitle = sourceMaterialDoc.Descendants("sourcematerialunit").FirstOrDefault()?.Value ?? string.Empty;

                // OrderBy is deferred, so SourceMaterials sorts the list by Name each time it is
                // enumerated.
                var sourceMaterialGroup = new SourceMaterialGroup
                {
                    SourceMaterials = hotSpotTools.OrderBy(t => t.Name),
                    Title = sourceMaterialGroupTitle,
                    HideControlsLabel = hideControlsLabel,
                    ShowControlsLabel = showControlsLabel
                };

                return sourceMaterialGroup;
            }
            catch (XmlException xmlException)
            {
                // The parse message is recorded only in this log entry; the thrown CCoreException
                // carries the XmlException's InnerException instead.
                Logger.GetInstance().LogCriticalError(xmlException.Message, nameof(LoadSourceMaterialFromXML), nameof(ExternalToolDataHelper));

                throw new CCoreException(xmlException.InnerException, EErrorCodes.InvalidXml);
            }
        }

        public static ExternalToolModel BuildExternalToolModel(ToolSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (string.IsNullOrEmpty(settings.InitialData))
            {
                throw new CCoreException("ExternalToolData.InitialData is Null", EErrorCodes.InvalidParameter);
            }

            var externalToolsData = DeserializePdfViewerData(settings.InitialData);

            if (externalToolsData.Files.Count == 0)
            {
                throw new CCoreException("PdfViewerData file contains no files.", EErrorCodes.InvalidParameter);
            }

            // Files are grouped by FileName plus Label, and each group keeps one entry: Selected
            // true before false before null, then lowest Order. Example: two "a.pdf"/"Doc"
            // entries, one unselected with Order 1 and one selected with Order 3, leave only the
            // Order 3 entry.
            externalToolsData.Files = externalToolsData.Files.GroupBy(e => new { e.FileName, e.Label })
                                                             .Select(e => e.OrderByDescending(e1 => e1.Selected)
                                                                           .ThenBy(e1 => e1.Order)
                                                                           .FirstOrDefault())
                                                             .ToList();

            // The initial style takes the header/footer and primary-button colours from the style
            // profile manifest.
            var externalToolModel = new ExternalToolModel(externalToolsData.Files)
            {
                Style = new ExternalToolStyle(settings.StyleProfileManifest.Styles.HeaderFooterColourBackground,
                                              settings.StyleProfileManifest.Styles.HeaderFooterColourText,
                                              settings.StyleProfileManifest.Styles.PrimaryButtonColourBackground,
                                              settings.StyleProfileManifest.Styles.PrimaryButtonColourText),
                Localisation = externalToolsData.Localisation,
                AutoLaunched = externalToolsData.AutoLaunched,
                AutoLaunchContent = externalToolsData.AutoLaunchContent,
                SearchEnabled = externalToolsData.SearchEnabled,
                SourceMaterialBrowserNavigationShown = externalToolsData.SourceMaterialBrowserNavigationShown,
                IsSourceMaterialCloseEnabled = externalToolsData.IsSourceMaterialCloseEnabled
            };

            // ColourPreferences, when present, replaces the manifest style, filling the
            // header/footer and button slots with the same background and foreground pair.
            if (externalToolsData.ColourPreferences != null)
            {
                externalToolModel.Style = new ExternalToolStyle(
                    externalToolsData.ColourPreferences.BackgroundColour, 
                    externalToolsData.ColourPreferences.ForegroundColour, 
                    externalToolsData.ColourPreferences.BackgroundColour, 
                    externalToolsData.ColourPreferences.ForegroundColour);
            }

            // These assignments mutate the caller's settings object. LabelName is empty when there
            // is no content file; otherwise First takes the label of the first entry with that
            // file name and throws if none matches.
            settings.ContentFileName = externalToolModel.ContentFileName;

            settings.LabelName = string.IsNullOrEmpty(settings.ContentFileName) ? 
                string.Empty : 
                externalToolModel.Content.First(f => f.FileName.Equals(settings.ContentFileName)).Label;

            // Example: b.pdf (Order 1, Selected true) and a.pdf (Order 2) give "b.pdf====|a.pdf".
            settings.AllContentFileNames = string.Join("|", 
                externalToolModel.Content.OrderBy(e => e.Order).Select(e => e.FileName + (e.Selected ?? false ? "====" : string.Empty)));

            return externalToolModel;
        }

        public static bool ContainsTools(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return false;
            }

            var dataDocument = new XmlDocument();

            try
            {
                dataDocument.LoadXml(data);
            }
            catch (Exception exc)
            {
                Logger.GetInstance().LogWarning("Unable to load data document." + exc.Message, nameof(ContainsTools), nameof(ExternalToolDataHelper));

                return false;
            }

            // Only the existence of a FlagEnabled child under a ToolSettings root is tested; its
            // value is not read.
            return dataDocument.SelectSingleNode("/ToolSettings/FlagEnabled") != null;
        }

        public static bool IsDocumentEditorToolType(string data)
        {
            var datas = DeserializePdfViewerData(data).Files;

            // The first file with Selected true decides; a false or null Selected never matches,
            // and no match means false.
            var firstFile = datas
                .FirstOrDefault(e => e.Selected == true);

            if (firstFile == null)
            {
                return false;
            }

            var extension = firstFile.GetExternalToolFileExtention();

            // Only ".docx", ".doc" and ".xlsx" count, compared by exact string equality, so ".xls"
            // returns false.
            if (extension != ".docx" && extension != ".doc" && extension != ".xlsx")
            {
                return false;
            }

            return true;
        }

        private static PdfViewerData DeserializePdfViewerData(string data)
        {
            try
            {
                // The "as" cast gives null for a root of another type. SerializationException is
                // logged and rethrown as CCoreException with InvalidParameter.
                return _serializer.ReadObject(XmlReader.Create(new StringReader(data))) as PdfViewerData;
            }
            catch (SerializationException ex)
            {
                Logger.GetInstance().LogError(ex.Message, nameof(DeserializePdfViewerData), nameof(ExternalToolDataHelper));
                throw new CCoreException(ex, EErrorCodes.InvalidParameter);
            }
        }
    }
}
