/*
 * Holds the settings that govern how a test's content is delivered: keyboard shortcuts, the source
 * material popup flag, driver configuration, font sizes, auto navigation, next button, context
 * menu and volume slider flags. One constructor copies them from a JSON-bound ContentManifestDto.
 * The other reads a manifest XML file named by an element's file attribute. On that path the file
 * is first rewritten on disk so its shortcuts element becomes an encrypted CDATA block, then
 * reloaded. The block is decrypted into a ProfileShortcuts, and each other setting is read by
 * XPath; settings stay false or zero when absent.
 */
using Newtonsoft.Json;
using SecureClientCore.Data;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using Surpass.Common.Encryption;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SecureClientCore.StyleProfile
{
    /// <summary>
    /// Settings are fixed once constructed: the backing fields are readonly and ProfileShortcuts
    /// has a private setter.
    /// </summary>
    public class ContentManifest
    {
        private const string ShortcutsNodeName = "shortcuts";
        private const string FileAttributeName = "file";
        /// <summary>
        /// Paths starting with xml/ are resolved from the document node, so they match only when
        /// the root element is named xml.
        /// </summary>
        private const string PopupSettingNodeName = "xml/alwaysOpenSourceMaterialInPopup";
        private const string TestSettings = "xml/testSettings/";
        /// <summary>
        /// The // paths match the first such element at any depth, unlike the rooted xml/ paths.
        /// </summary>
        private const string DriverConfigurationEnabledNodeName = "//isDriverConfigurationEnabled";
        private const string TimeRemainingNodeName = "xml/testSettings/timeRemaining/";
        private const string EnableContextMenuNodeName = "xml/testSettings/enableContextMenu";
        private const string TextFontSizeNodeName = "//textFontSize";
        private const string DigitFontSizeNodeName = "//digitFontSize";
        private const string AutoNavigateNodeName = "xml/testSettings/enableAutoNavigation";
        private const string HideNextButtonNodeName = "xml/testSettings/isMoveToNextButtonEnabled/hideNextButton";
        private const string MediaNodeName = "xml/testSettings/media/";        
        /// <summary>
        /// Concatenates to xml/testSettings/media/persistVolumeSlider.
        /// </summary>
        private const string PersistVolumeSliderNodeName = MediaNodeName + "persistVolumeSlider";
        private const string PopupSettingAttributeName = "value";
        /// <summary>
        /// Prefix of the CCoreDecryptException message; Decrypt appends the cryptographic error
        /// text after a space.
        /// </summary>
        private const string DecryptErrorMessage = "Cannot decrypt manifest file";
        
        private readonly bool alwaysOpenSourceMaterialInPopup;
        private readonly bool isDriverConfigurationEnabled;        
        private readonly int digitFontSize;        
        private readonly int textFontSize;
        private readonly bool enableAutoNavigation;
        private readonly bool hideNextButton;
        private readonly bool enableContextMenu;
        private readonly bool persistVolumeSlider;

        /// <summary>
        /// Created once when the type is initialised; the encryption key is asked for on every
        /// Encrypt and Decrypt call rather than kept in a field here.
        /// </summary>
        private static readonly IData Data = DataBaseQueries.GetInstance();
        private static readonly IEncryptionConstants EncryptionConstants = new EncryptionConstants(Data);

        /// <summary>
        /// Null when no shortcuts are supplied: a DTO with null Shortcuts, a missing or empty file
        /// attribute, or a file without a CDATA block under its root.
        /// </summary>
        public ProfileShortcuts ProfileShortcuts { get; private set; }
        public bool AlwaysOpenSourceMaterialInPopup => alwaysOpenSourceMaterialInPopup;
        public bool IsDriverConfigurationEnabled => isDriverConfigurationEnabled;
        public int DigitFontSize => digitFontSize;
        public int TextFontSize => textFontSize;
        public bool EnableAutoNavigation => enableAutoNavigation;
        public bool HideNextButton => hideNextButton;
        public bool EnableContextMenu => enableContextMenu;

        public bool PersistVolumeSlider => persistVolumeSlider;

        /// <summary>
        /// A content manifest delivered as settings (HTML delivery) rather than as a manifest file.
        /// </summary>
        public ContentManifest(ContentManifestDto contentManifest)
        {
            // A null DTO leaves every setting false or zero and ProfileShortcuts null.
            if (contentManifest == null)
            {
                return;
            }

            if (contentManifest.Shortcuts != null)
            {
                ProfileShortcuts = new ProfileShortcuts(contentManifest.Shortcuts);
            }

            alwaysOpenSourceMaterialInPopup = contentManifest.AlwaysOpenSourceMaterialInPopup;
            isDriverConfigurationEnabled = contentManifest.IsDriverConfigurationEnabled;
            textFontSize = contentManifest.TextFontSize;
            digitFontSize = contentManifest.DigitFontSize;
            enableAutoNavigation = contentManifest.EnableAutoNavigation;
            hideNextButton = contentManifest.HideNextButton;
            enableContextMenu = contentManifest.EnableContextMenu;
            persistVolumeSlider = contentManifest.PersistVolumeSlider;
        }

        public ContentManifest(XElement contentManifestNode, string manifestPath)
        {           
            // A null node gives the same all-default result as a null DTO.
            if (contentManifestNode != null)
            {
                var shortcutsFileName = GetFileName(contentManifestNode);
                // Without a file name nothing is read, so the popup, font and other settings in
                // the manifest are not loaded either.
                if (String.IsNullOrEmpty(shortcutsFileName))
                {
                    return;
                }

                var shortcutsFilePath = Path.Combine(manifestPath, shortcutsFileName);

                // FileMode.Open throws if the file is missing; this constructor opens it for
                // reading and writing so it can be rewritten in place. The stream is closed before
                // XDocument.Load reopens the path, so the rewritten bytes are what get read.
                using (var stream = new FileStream(shortcutsFilePath, FileMode.Open))
                {
                    // After the first load the file has no plain shortcuts element, so later loads
                    // leave it unchanged and depend on the CDATA block alone.
                    ReplaceShortcutKeysNodeByEncryptedData(stream);
                }

                XDocument document = XDocument.Load(shortcutsFilePath);
                // Only a CDATA node that is a direct child of the root counts, matching where
                // ReplaceShortcutKeysNodeByEncryptedData appends it.
                var cdataNode = document.DescendantNodes().OfType<XCData>().FirstOrDefault(a => a.Parent == document.Root);
                if (cdataNode != null)
                {
                    // A CryptographicException here surfaces as CCoreDecryptException and aborts
                    // construction.
                    var decryptedValue = Decrypt(cdataNode.Value);
                    var shortcutsDocument = XDocument.Parse(decryptedValue);
                    // The decrypted text is the serialised shortcuts element itself, so
                    // Descendants finds it again; ProfileShortcuts then walks its shortcut
                    // children.
                    ProfileShortcuts = new ProfileShortcuts(shortcutsDocument.Descendants(ShortcutsNodeName));
                }

                var popUpSettingNode = document.XPathSelectElement(PopupSettingNodeName);
                if (popUpSettingNode != null)
                {
                    if (popUpSettingNode.Attribute(PopupSettingAttributeName) != null)
                    {
                        // This setting comes from the value attribute, not the element text;
                        // TryParse accepts true or false in any letter case, and anything else
                        // sets the field to false.
                        Boolean.TryParse(popUpSettingNode.Attribute(PopupSettingAttributeName).Value,
                            out alwaysOpenSourceMaterialInPopup);
                    }
                }

                var driverConfigurationEnabledNode = document.XPathSelectElement(DriverConfigurationEnabledNodeName);
                if (driverConfigurationEnabledNode != null)
                {
                    Boolean.TryParse(
                        driverConfigurationEnabledNode.Value,
                        out isDriverConfigurationEnabled);
                }

                var textFontSizeNode = document.XPathSelectElement(TextFontSizeNodeName);
                if (textFontSizeNode != null)
                {
                    // For example a text of 14 gives 14, while 14px fails and leaves 0.
                    Int32.TryParse(
                        textFontSizeNode.Value,
                        out textFontSize);
                }

                var digitFontSizeNode = document.XPathSelectElement(DigitFontSizeNodeName);
                if (digitFontSizeNode != null)
                {
                    Int32.TryParse(
                        digitFontSizeNode.Value,
                        out digitFontSize);
                }

                var autoNavigateNode = document.XPathSelectElement(AutoNavigateNodeName);
                if (autoNavigateNode != null)
                {
                    Boolean.TryParse(
                        autoNavigateNode.Value,
                        out enableAutoNavigation);
                }

                var hideNextButtonNode = document.XPathSelectElement(HideNextButtonNodeName);
                if (hideNextButtonNode != null)
                {
                    Boolean.TryParse(
                        hideNextButtonNode.Value,
                        out hideNextButton);
                }

                var enableContextMenuNode = document.XPathSelectElement(EnableContextMenuNodeName);
                if (enableContextMenuNode != null)
                {
                    Boolean.TryParse(
                        enableContextMenuNode.Value,
                        out enableContextMenu);
                }

                var persistVolumeSliderNode = document.XPathSelectElement(PersistVolumeSliderNodeName);
                if (persistVolumeSliderNode != null)
                {
                    Boolean.TryParse(
                        persistVolumeSliderNode.Value,
                        out persistVolumeSlider);
                }
            }
        }

        /// <summary>
        /// Encrypts the first shortcuts element found at any depth and moves it, as a CDATA block,
        /// to the end of the root; returns without writing if there is none. The stream must be
        /// readable, writable and seekable, with the XML starting at its current position.
        /// </summary>
        public static void ReplaceShortcutKeysNodeByEncryptedData(Stream stream)
        {
            byte[] encodedByteArray = null;
            XDocument document = XDocument.Load(stream);
            var shortcutsNode = document.Descendants(ShortcutsNodeName).FirstOrDefault();
            if (shortcutsNode == null) return;

            // The whole element, tags included, is encrypted, which is why the reader can parse
            // the decrypted text as XML again.
            var encryptedData = AdvancedEncryption.Encrypt(shortcutsNode.ToString(), EncryptionConstants.GetAdvancedEncryptionKey(), string.Empty);
            shortcutsNode.Remove();
            // The newlines keep the CDATA block on its own line in the rewritten file.
            document.Root.Add(Environment.NewLine);
            document.Root.Add(new XCData(encryptedData));
            document.Root.Add(Environment.NewLine);

            encodedByteArray = System.Text.Encoding.UTF8.GetBytes(document.ToString());
            // Setting the length to the new byte count truncates the old content, so no tail of a
            // longer original survives; the write then starts from position 0.
            stream.SetLength(encodedByteArray.Length);
            stream.Position = 0;
            stream.Write(encodedByteArray, 0, encodedByteArray.Length);
        }

        /// <summary>
        /// Returns null when the node lacks a file attribute; an empty value is returned as is, and
        /// the caller treats it like a missing one.
        /// </summary>
        private string GetFileName(XElement node)
        {
            var fileAttribute = node.Attribute(FileAttributeName);
            return fileAttribute == null ? null : fileAttribute.Value;
        }

        /// <summary>
        /// Only CryptographicException is logged and wrapped; any other exception from decryption
        /// propagates unchanged.
        /// </summary>
        private static string Decrypt(string str)
        {
            try
            {
                return AdvancedEncryption.Decrypt(str, EncryptionConstants.GetAdvancedEncryptionKey());
            }
            catch (CryptographicException e)
            {
                Logger.GetInstance().LogException(e, MethodBase.GetCurrentMethod()?.DeclaringType?.Name,
                    MethodBase.GetCurrentMethod()?.Name ?? "");
                throw new CCoreDecryptException(String.Format("{0} {1}", DecryptErrorMessage, e.Message));
            }
        }
    }
}
