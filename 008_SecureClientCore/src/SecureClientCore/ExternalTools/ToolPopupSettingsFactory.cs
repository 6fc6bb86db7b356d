/*
 * Builds ToolSettings for popup tools and fills in restricted-browsing data from source-material
 * files. CreatePopupSettings sets the shared fields, then passes the same object to
 * InitializeToolSpecificSettings for the type-specific part. A .urls file is XML: local ones are
 * decrypted with the advanced encryption key before parsing, and remote ones are loaded as they
 * are. The file supplies the start address and the URL whitelist. For HTML source material, the
 * whitelist is every href value found in the page. The static fields hold base folder paths and
 * encryption constants, which are built once when the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using HtmlAgilityPack;
using SecureClientCore.Data;
using SecureClientCore.ExternalToolData;
using SecureClientCore.StyleProfile;
using SecureClientCore.Utility;
using Surpass.Common.Encryption;

namespace SecureClientCore.ExternalTools
{
    public static partial class ToolPopupSettingsFactory
    {
        private static IConstantsFactory constantsFactory = new CConstantsFactory();

        private const string PdfExtension = ".pdf";
        private const string HtmlExtension = ".html";
        private const string HtmlPackageExtension = ".htmlpackage";
        private const string UrlsExtension = ".urls";
        private const string DocExtension = ".doc";
        private const string DocxExtension = ".docx";
        private const string XlsxExtension = ".xlsx";

        // .urls file XML constants
        private const string DisplayUrlTagName = "displayURL";

        /// <summary>
        /// A whiteList element contains url elements, and only those url children become whitelist
        /// entries.
        /// </summary>
        private const string WhitelistUrlsTagName = "whiteList";

        private const string WhitelistUrlTagName = "url";

        // source materials folder names
        private static string diagramCreatorRelativePath =
            AppDomain.CurrentDomain.BaseDirectory + AppPath.DiagramCreatorFiles;

        private static string imageViewerRelativePath =
            AppDomain.CurrentDomain.BaseDirectory + AppPath.ImageViewerFiles;

        private static string externalToolsViewerPath =
            AppDomain.CurrentDomain.BaseDirectory + AppPath.ExternalToolFiles;

        // Encryption
        private static readonly IEncryptionConstants EncryptionConstants =
            new EncryptionConstants(DataBaseQueries.GetInstance());

        /// <summary>
        /// The tool type's name is also used as the settings name, a null title becomes an empty
        /// string, and the popup always fills its container.
        /// </summary>
        public static ToolSettings CreatePopupSettings(ToolType toolType, string initialData,
            string title, bool promptForSave = false, bool isUsingSplitContainer = false,
            StyleProfileManifest styleProfileManifest = null)
        {
            var popupSettings = new ToolSettings(toolType, toolType.ToString(), promptForSave)
            {
                DockStyle = DockStyle.Fill,
                Title = title ?? string.Empty,
                InitialData = initialData,
                StyleProfileManifest = styleProfileManifest
            };

            // Type-specific settings are applied to the same object after the shared fields are
            // set.
            InitializeToolSpecificSettings(toolType, isUsingSplitContainer, popupSettings);

            return popupSettings;
        }

        /// <param name="settings">Settings to fill with the data extracted from the file.</param>
        /// <param name="file">File to retrieve the restricted browsing data from.</param>
        private static void LoadRestrictedBrowsingSettings(ToolSettings settings, ExternalToolFile file)
        {
            // Only the root's direct child elements are checked, and unknown names are ignored. If
            // a tag repeats, the last one wins.
            foreach (var element in
                LoadUrls(file.PathUri)
                    .DocumentElement.ChildNodes.OfType<XmlElement>())
                switch (element.Name)
                {
                    case DisplayUrlTagName:
                        // The address text is trimmed before use, and the second ToolAddress
                        // argument is always empty here.
                        settings.InitialAddress = new ToolAddress(element.InnerText.Trim(), string.Empty);
                        break;
                    case WhitelistUrlsTagName:
                        // A later whiteList element replaces the list built from an earlier one
                        // instead of merging with it. Entries are trimmed, and children not named
                        // url are skipped.
                        settings.WhitelistUrls = element.ChildNodes.OfType<XmlElement>()
                            .Where(by => by.Name == WhitelistUrlTagName).Select(cy => cy.InnerText.Trim()).ToList();
                        break;
                }
        }

        /// <summary>
        /// URLs are retrieved from child node of an .html/.htmlpackage file which are of type _htmlNodeType.
        /// Other child nodes of the .html/.htmlpackage file can also have these types. But we just need whitelist urls only
        /// which are present in these child nodes.
        /// </summary>
        /// <param name="settings">Settings to fill with the data extracted from the file.</param>
        /// <param name="file">File to retrieve the restricted browsing data from.</param>
        private static void LoadWhitelistedUrlsForHtmlSourceMaterial(ToolSettings settings, ExternalToolFile file)
        {
            // Any URI containing ".htmlpackage" is passed on as its URL-decoded path (for example,
            // %20 becomes a space). Other URIs are passed on whole.
            settings.WhitelistUrls =
                PopulateWhitelistWithUrlsFromPath(file.PathUri.AbsoluteUri.Contains(HtmlPackageExtension)
                    ? HttpUtility.UrlDecode(file.PathUri.AbsolutePath)
                    : file.PathUri.AbsoluteUri);
        }

        private static ICollection<string> PopulateWhitelistWithUrlsFromPath(string path)
        {
            var getResponse = new HtmlWeb();
            var document = getResponse.Load(path);

            // The XPath matches every element that has an href attribute. HtmlAgilityPack returns
            // null when nothing matches, so a page with no links gives a null whitelist, not an
            // empty one.
            return document.DocumentNode.SelectNodes("//*/@href")?.Select(o => o.Attributes["href"].Value).ToList();
        }

        private static XmlDocument LoadUrls(Uri uri)
        {
            var doc = new XmlDocument();
            // For a local file, the path is URL-decoded, the whole file is read, and it is
            // decrypted in memory before being parsed as XML.
            if (uri.IsFile)
                using (var stream =
                    new MemoryStream(
                        AdvancedEncryption.Decrypt(File.ReadAllBytes(HttpUtility.UrlDecode(uri.AbsolutePath)),
                            EncryptionConstants.GetAdvancedEncryptionKey())))
                {
                    // The using block disposes the memory stream once the XML has been parsed.
                    doc.Load(stream);
                }
            else
                doc.Load(uri.ToString());

            return doc;
        }

        private static void SetMinimumWidthToPopup(ToolSettings settings)
        {
            // This sets the full minimum size, height as well as width.
            settings.MinimumSize = new Size(1024, 768);
            {
                // Both start offsets are reset to zero.
                settings.StartTopOffset = 0;
                settings.StartLeftOffset = 0;
            }
        }
    }
}
