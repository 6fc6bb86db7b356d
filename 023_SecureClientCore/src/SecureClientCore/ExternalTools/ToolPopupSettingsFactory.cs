/*
 * Builds ToolSettings for external tool popups and reads URL and whitelist details from tool
 * files. CreatePopupSettings fills the shared fields and then passes the settings on to
 * ConfigureSettingsByToolType. The .urls reader loads an XML document, decrypting it first when
 * the file is local, and takes the display address and whitelist from it. The HTML reader collects
 * the href of every link in the body as the whitelist. The static constructor resolves the plugin
 * folders once, before any member of the class is used.
 */
using HtmlAgilityPack;
using SecureClientCore.ExternalToolData;
using SecureClientCore.ExternalTools.DiagramCreator;
using SecureClientCore.ExternalTools.ImageViewer;
using SecureClientCore.Utility;
using Surpass.Common.Encryption;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Xml;

namespace SecureClientCore.ExternalTools
{
    public static partial class ToolPopupSettingsFactory
    {
        /// <summary>
        /// Set once by the static constructor; all three resolve to the same folder under the
        /// application base directory.
        /// </summary>
        private static string diagramCreatorRelativePath;
        private static string imageViewerRelativePath;
        private static string externalToolsViewerPath;

        private const string PdfExtension = ".pdf";
        private const string HtmlExtension = ".html";
        private const string HtmlPackageExtension = ".htmlpackage";
        private const string UrlsExtension = ".urls";
        private const string DocExtension = ".doc";
        private const string DocxExtension = ".docx";
        private const string XlsxExtension = ".xlsx";

        private const string DisplayUrlTagName = "displayURL";
        private const string WhitelistUrlsTagName = "whiteList";
        private const string WhitelistUrlTagName = "url";

        private static IConstantsFactory constantsFactory = new CConstantsFactory();
        /// <summary>
        /// Created once for the class; supplies the key LoadXmlDocumentFromUri uses to decrypt
        /// local files.
        /// </summary>
        private static readonly IEncryptionConstants EncryptionConstants =
            new EncryptionConstants(Data.DataBaseQueries.GetInstance());

        static ToolPopupSettingsFactory()
        {
            diagramCreatorRelativePath = AppDomain.CurrentDomain.BaseDirectory + "/plugin/rvStudent/";
            imageViewerRelativePath = AppDomain.CurrentDomain.BaseDirectory + "/plugin/rvStudent/";
            externalToolsViewerPath = AppDomain.CurrentDomain.BaseDirectory + "/plugin/rvStudent/";
        }

        public static ToolSettings CreatePopupSettings(ToolType toolType,
                                                       string initialData,
                                                       string title,
                                                       bool promptForSave = false,
                                                       bool isUsingSplitContainer = false,
                                                       StyleProfile.StyleProfileManifest styleProfileManifest = null)
        {
            // A null title is stored as an empty string, while InitialData and the style manifest
            // are stored as given, null included.
            var settings = new ToolSettings(toolType, toolType.ToString(), promptForSave)
            {
                DockStyle = DockStyle.Fill,
                Title = title ?? string.Empty,
                InitialData = initialData,
                StyleProfileManifest = styleProfileManifest
            };

            ConfigureSettingsByToolType(toolType, isUsingSplitContainer, settings);

            return settings;
        }

        private static void SetInfoFromUrlsFile(ToolSettings settings, ExternalToolFile file)
        {
            var xmlDocument = LoadXmlDocumentFromUri(file.PathUri);

            // Only direct element children of the root are examined, and unknown tag names are
            // ignored.
            foreach (var node in xmlDocument.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                switch (node.Name)
                {
                    // If several displayURL elements appear, the last one wins because each
                    // overwrites InitialAddress.
                    case DisplayUrlTagName:
                        settings.InitialAddress = new ToolAddress(node.InnerText.Trim(), string.Empty);
                        break;

                    case WhitelistUrlsTagName:
                        // Only url children count, so <whiteList><url> a.com
                        // </url><other/></whiteList> yields one entry "a.com". A later whiteList
                        // element replaces the earlier list.
                        settings.WhitelistUrls = node.ChildNodes.OfType<XmlElement>()
                                                                 .Where(element => element.Name == WhitelistUrlTagName)
                                                                 .Select(element => element.InnerText.Trim())
                                                                 .ToList();
                        break;
                }
            }
        }

        private static void SetInfoFromHtmlFile(ToolSettings settings, ExternalToolFile file)
        {
            // When ".htmlpackage" appears anywhere in the URI, the URL-decoded local path is
            // loaded, turning %20 back into a space; otherwise the absolute URI is used.
            settings.WhitelistUrls = GetHtmlOrHtmlPackageWhitelistFromHtmlFile(file.PathUri.AbsoluteUri.Contains(".htmlpackage") ? HttpUtility.UrlDecode(file.PathUri.AbsolutePath) : file.PathUri.AbsoluteUri);
        }

        private static ICollection<string> GetHtmlOrHtmlPackageWhitelistFromHtmlFile(string htmlFileUrl)
        {
            var htmlWeb = new HtmlWeb();
            var htmlDocument = htmlWeb.Load(htmlFileUrl);

            // SelectNodes returns null when no link matches, so the whitelist is null rather than
            // empty in that case.
            var linkCollection = htmlDocument.DocumentNode.SelectNodes("//body//a[@href]");
            return linkCollection?.Select(x => x.Attributes["href"].Value).ToList();
        }

        private static XmlDocument LoadXmlDocumentFromUri(Uri uri)
        {
            var xmlDocument = new XmlDocument();
            // Non-file URIs are loaded directly, with no decryption.
            if (!uri.IsFile)
            {
                xmlDocument.Load(uri.ToString());
                return xmlDocument;
            }

            // The local file is read whole, decrypted with the advanced key, and parsed from
            // memory; the decoded path turns escapes such as %20 into real characters.
            using (var stream = new MemoryStream(AdvancedEncryption.Decrypt(File.ReadAllBytes(HttpUtility.UrlDecode(uri.AbsolutePath)), EncryptionConstants.GetAdvancedEncryptionKey())))
            {
                xmlDocument.Load(stream);
            }

            return xmlDocument;
        }

        #region Size Settings

        private static void SetSizeSettingsForAssignmentTool(ToolSettings settings)
        {
            // These values are fixed and do not depend on the incoming settings.
            settings.MinimumSize = new Size(94, 1140);
            settings.StartLeftOffset = 120;
            settings.StartTopOffset = 8;
        }

        #endregion
    }
}
