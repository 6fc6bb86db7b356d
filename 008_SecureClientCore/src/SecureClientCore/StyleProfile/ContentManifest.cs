namespace SecureClientCore.StyleProfile
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Xml.Linq;
	using System.Xml.XPath;
	using SecureClientCore.Data;
	using SecureClientCore.Logging;
	using SecureClientCore.Utility;
	using Surpass.Common.Encryption;

	/// <summary>
	/// Contains all the display settings for the content manifest.
	/// </summary>
	public class ContentManifest
	{
		/// <summary>
		/// Matched only by element name, so only the first "shortcuts" element anywhere in the
		/// manifest is encrypted.
		/// </summary>
		private const string ShortcutsNodeName = "shortcuts";

		private const string FileAttributeName = "file";

		private const string PopupSettingNodeName = "xml/alwaysOpenSourceMaterialInPopup";

		private const string PopupSettingAttributeName = "value";

		/// <summary>
		/// Paths starting with "//" match the element at any depth. The "xml/..." paths need the
		/// document's root element to be named "xml".
		/// </summary>
		private const string DriverConfigurationEnabledNodeName = "//isDriverConfigurationEnabled";

		private const string TestSettings = "xml/testSettings/";

		private const string TimeRemainingNodeName = TestSettings + "timeRemaining/";

		private const string EnableContextMenuNodeName = TestSettings + "enableContextMenu";

		private const string TextFontSizeNodeName = "//textFontSize";

		private const string DigitFontSizeNodeName = "//digitFontSize";

        private const string AutoNavigateNodeName = TestSettings + "enableAutoNavigation";

        private const string HideNextButtonNodeName = TestSettings + "isMoveToNextButtonEnabled/hideNextButton";
		
        private const string MediaNodeName = TestSettings + "media/";

        private const string PersistVolumeSliderNodeName = MediaNodeName + "persistVolumeSlider";

		private const string DecryptErrorMessage = "Cannot decrypt manifest file";

		private readonly bool alwaysOpenSourceMaterialInPopup;

		private readonly bool isDriverConfigurationEnabled;

		private readonly int digitFontSize;

		private readonly int textFontSize;

        private readonly bool enableAutoNavigation;

        private readonly bool hideNextButton;

		private readonly bool enableContextMenu;

        private readonly bool persistVolumeSlider;

        private static readonly IData Data = DataBaseQueries.GetInstance();

		private static readonly IEncryptionConstants EncryptionConstants = new EncryptionConstants(Data);

		/// <summary>
		/// Gets all the shortcuts supported by the client
		/// </summary>
		public ProfileShortcuts ProfileShortcuts { get; private set; }

		/// <summary>
		/// Gets a value indicating whether source material should open in a popup rather than replace contents.
		/// </summary>
		public bool AlwaysOpenSourceMaterialInPopup
		{
			get { return alwaysOpenSourceMaterialInPopup; }
		}

		/// <summary>
		/// Gets a value indicating whether drivers can reconfigure the client with the secure administrator.
		/// </summary>
		public bool IsDriverConfigurationEnabled
		{
			get { return isDriverConfigurationEnabled; }
		}

		/// <summary>
		/// Gets a value indication the font size of digits (price, item, media). * Only digits. If 0, no value set.
		/// </summary>
		public int DigitFontSize
		{
			get { return digitFontSize; }
		}

		/// <summary>
		/// gets a value indication the font size of all the delivey client text except digits. If 0, no value set.
		/// </summary>
		public int TextFontSize
		{
			get { return textFontSize; }
		}

		/// <summary>
		/// gets a value indicating whether auto navigation is enabled or not
		/// </summary>
		public bool EnableAutoNavigation
		{
			get { return enableAutoNavigation; }
		}

        /// <summary>
        /// gets a value indicating whether next button should be hidden or not
        /// </summary>
        public bool HideNextButton
        {
            get { return hideNextButton; }
        }

		/// <summary>
		/// Gets a value indicating whether context menu is enabled or not
		/// </summary>
		public bool EnableContextMenu
		{
			get { return enableContextMenu; }
		}

        public bool PersistVolumeSlider
        {
            get { return persistVolumeSlider; }
        }

		/// <summary>
		/// Initializes a new instance of the ContentManifest class.
		/// </summary>
		/// <param name="contentManifestNode">Xml to be used in the constructor</param>
		/// <param name="manifestPath">Relative path to get the manifest</param>
		public ContentManifest(XElement contentManifestNode, string manifestPath)
		{
			// A null node or a missing "file" attribute leaves every setting false or 0 and
			// ProfileShortcuts null.
			if (contentManifestNode == null)
			{
				return;
			}

			var filename = GetManifestFileName(contentManifestNode);
			if (string.IsNullOrEmpty(filename))
			{
				return;
			}

			var fileName = Path.Combine(manifestPath, filename);

			// The manifest file is rewritten on disk before it is read. Its plain shortcuts node
			// becomes an encrypted CDATA block under the root. A file handled on an earlier run
			// has no shortcuts node left, so it is not rewritten again.
			using (Stream inputStream = new FileStream(fileName, FileMode.Open))
			{
				ReplaceShortcutKeysNodeByEncryptedData(inputStream);
			}

			var content = XDocument.Load(fileName);
			// After the rewrite the CDATA is a direct child of the root. A CDATA inside a
			// "shortcuts" element is also accepted.
			var cdata = content.DescendantNodes().OfType<XCData>().FirstOrDefault(a => a.Parent.Name == ShortcutsNodeName || a.Parent == content.Root);
			if (cdata != null)
			{
				// A decryption failure throws CCoreDecryptException, so the constructor fails
				// instead of going on without shortcuts.
				var newDoc = XDocument.Parse(GetEncryptedData(cdata.Value));
				ProfileShortcuts = new ProfileShortcuts(newDoc.Descendants("shortcut"));
			}

			var testSettingsNode = content.XPathSelectElement(PopupSettingNodeName);
			if (testSettingsNode != null && testSettingsNode.Attribute(PopupSettingAttributeName) != null)
			{
				// A value TryParse cannot read gives false, the same as an absent setting.
				bool.TryParse(testSettingsNode.Attribute(PopupSettingAttributeName).Value, out alwaysOpenSourceMaterialInPopup);
			}

			var driverConfigurationNode = content.XPathSelectElement(DriverConfigurationEnabledNodeName);
			if (driverConfigurationNode != null)
			{
				bool.TryParse(driverConfigurationNode.Value, out isDriverConfigurationEnabled);
			}

			var textFontSizeNode = content.XPathSelectElement(TextFontSizeNodeName);
			if (textFontSizeNode != null)
			{
				// A missing or non-numeric size stays 0, which the properties treat as no value
				// set.
				int.TryParse(textFontSizeNode.Value, out textFontSize);
			}

			var digitFontSizeNode = content.XPathSelectElement(DigitFontSizeNodeName);
			if (digitFontSizeNode != null)
			{
				int.TryParse(digitFontSizeNode.Value, out digitFontSize);
			}

			var autoNavigateNode = content.XPathSelectElement(AutoNavigateNodeName);
			if (autoNavigateNode != null)
			{
				bool.TryParse(autoNavigateNode.Value, out enableAutoNavigation);
			}

			var hideNextButtonNode = content.XPathSelectElement(HideNextButtonNodeName);
			if (hideNextButtonNode != null)
			{
                bool.TryParse(hideNextButtonNode.Value, out hideNextButton);
			}

			var contextNode = content.XPathSelectElement(EnableContextMenuNodeName);
			if (contextNode != null)
			{
				bool.TryParse(contextNode.Value, out enableContextMenu);
			}

            var persistVolumeSliderNode = content.XPathSelectElement(PersistVolumeSliderNodeName);
            if (persistVolumeSliderNode != null)
            {
                bool.TryParse(persistVolumeSliderNode.Value, out persistVolumeSlider);
            }
		}

		/// <summary>
		/// gets an encrypted xml form the manifest and replaces the old shortcut keys with the encrypted data
		/// </summary>
		/// <param name="stream">Stream to use</param>
		public static void ReplaceShortcutKeysNodeByEncryptedData(Stream stream)
		{
			byte[] buffer;
			var doc = XDocument.Load(stream);

			var node = doc.Descendants(ShortcutsNodeName).FirstOrDefault();
			if (node == null)
			{
				return;
			}

			// The encrypted text includes the shortcuts element itself, so the decrypted text
			// parses as a standalone XML document.
			var encrypted = AdvancedEncryption.Encrypt(node.ToString(), EncryptionConstants.GetAdvancedEncryptionKey());

			node.Remove();

			doc.Root.Add(Environment.NewLine);
			doc.Root.Add(new XCData(encrypted));
			doc.Root.Add(Environment.NewLine);

			// doc.ToString() leaves out any XML declaration. GetBytes writes UTF-8 with no byte
			// order mark.
			buffer = System.Text.Encoding.UTF8.GetBytes(doc.ToString());
			// The stream must be seekable and writable. SetLength truncates the old content, so no
			// tail of the longer original file stays after the new text.
			stream.Position = 0;
			stream.SetLength(buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}

		private string GetManifestFileName(XElement element)
		{
			var fileAttribute = element.Attribute(FileAttributeName);
			if (fileAttribute != null)
			{
				return fileAttribute.Value;
			}

			return null;
		}

		/// <summary>
		/// Decrypts with the shared key. It logs CryptographicException and wraps it with the
		/// original message.
		/// </summary>
		private static string GetEncryptedData(string encryptedData)
		{
			try
			{
				return AdvancedEncryption.Decrypt(encryptedData, EncryptionConstants.GetAdvancedEncryptionKey());
			}
			catch (CryptographicException e)
			{
				Logger.GetInstance().LogException(e, DecryptErrorMessage, nameof(GetEncryptedData));
				throw new CCoreDecryptException(string.Format("{0} - {1}", DecryptErrorMessage, e.Message));
			}
		}
	}
}
