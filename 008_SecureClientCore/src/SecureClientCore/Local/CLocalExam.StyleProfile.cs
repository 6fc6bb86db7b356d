/*
 * Reads a candidate's locally stored exam record and the style-profile files for that exam, and
 * turns them into status values and client UI settings. The exam checks query
 * m_data.ValidateKeyCode and look only at the first returned row. Style-profile files live in a
 * per-profile folder under the application base directory, built from the keycode suffix and the
 * profile id. Loading that folder's manifest.xml rebuilds m_styleProfileManifest and copies its
 * content-manifest flags into SecureClientUISettings, while SetStyleProfileSetting reaches the
 * same shared state from a settings object and then passes the serialized styles to
 * styleSettingChanged.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using Newtonsoft.Json;

using Surpass.Common.Errors;
using Surpass.Common.Model;

namespace SecureClientCore.Local
{
	public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
	{
		/// <summary>
		/// Every path sets m_examCacheMode to EMODE_NCYBER_LOCAL_MODE. Only the download status and
		/// the result differ: EXISTS requires a row with all data present and a non-zero
		/// attemptPermitted.
		/// </summary>
		public EExamLocalDataState CheckExamIsAdvOrHasLocalDataWhenOnline(string keycode)
		{
            DataTable dt = m_data.ValidateKeyCode(keycode);
			string examStatusJson;
            int remainingDuration;
            string readCASS;
            string contentManifest;
            int attemptPermitted;

            if (dt.Rows.Count > 0)
            {
                examStatusJson = dt.Rows[0]["ExamStatusJSON"].ToString();
                readCASS = dt.Rows[0]["CASS"].ToString();
                contentManifest = dt.Rows[0]["ContentManifest"].ToString();
                // A failed TryParse leaves the value at 0, so unparseable RemainingTime passes the
                // -1 test below, while unparseable attemptPermitted counts as 0.
                int.TryParse(dt.Rows[0]["RemainingTime"].ToString(), out remainingDuration);
                int.TryParse(dt.Rows[0]["attemptPermitted"].ToString(), out attemptPermitted);

                // For example, a row with CASS and manifest but RemainingTime -1 is treated as not
                // downloaded.
                if (String.IsNullOrEmpty(examStatusJson) || String.IsNullOrEmpty(readCASS) || String.IsNullOrEmpty(contentManifest) || remainingDuration == -1)
                {
                    m_examCacheMode = ICachingMode.EMODE_NCYBER_LOCAL_MODE;
                    m_examAlreadyDownloaded = (int)EExamInstanceStatus.EEXAMINSTANCE_NOTDOWNLOADED;
                    return EExamLocalDataState.EEXAMLOCALDATA_NOT_EXISTS;
                }
                else if (attemptPermitted == 0)
                {
                    m_examCacheMode = ICachingMode.EMODE_NCYBER_LOCAL_MODE;
                    m_examAlreadyDownloaded = (int)EExamInstanceStatus.EEXAMINSTANCE_INPROGRESS;
                    return EExamLocalDataState.EEXAMLOCALDATA_NOT_EXISTS;
                }
                // Reached when all three strings are present, RemainingTime is not -1 and
                // attemptPermitted is non-zero, including negative values.
                m_examCacheMode = ICachingMode.EMODE_NCYBER_LOCAL_MODE;
                m_examAlreadyDownloaded = (int)EExamInstanceStatus.EEXAMINSTANCE_INPROGRESS;
                return EExamLocalDataState.EEXAMLOCALDATA_EXISTS;
            }
            // No row for the keycode means nothing was ever cached locally.
            m_examCacheMode = ICachingMode.EMODE_NCYBER_LOCAL_MODE;
            m_examAlreadyDownloaded = (int)EExamInstanceStatus.EEXAMINSTANCE_NOTDOWNLOADED;

            return EExamLocalDataState.EEXAMLOCALDATA_NOT_EXISTS;
		}

		/// <summary>
		/// Empty virtual method: it does nothing unless a derived class overrides it.
		/// </summary>
		public virtual void MarkHtmlExam(string keyCode)
		{
		}

		//Values for ShowSourceMaterialBrowserNavigation is to be parsed from style profile manifest xml.
		public bool GetIsSourceMaterialBrowserNavigationShownFromStyleProfile(string keyCode, int styleProfileId)
		{
			var profileFilePath = GetStyleProfilePath(keyCode, styleProfileId);
			var styleProfileFile = profileFilePath + "manifest.xml";
			if (!File.Exists(styleProfileFile))
			{
				return false;
			}
			// Besides returning the XML, this call rebuilds m_styleProfileManifest and overwrites
			// SecureClientUISettings, and it throws CCoreException on failure.
			var styleProfileManifestXml = GetStyleProfileManifestXML(keyCode, styleProfileId);
			var styleProfileManifestDoc = new XmlDocument();
			var styleProfileManifestNode = (XmlNode)null;

			if (!string.IsNullOrEmpty(styleProfileManifestXml))
			{
				styleProfileManifestDoc.LoadXml(styleProfileManifestXml);
				styleProfileManifestNode = styleProfileManifestDoc.SelectSingleNode("/StyleProfile/ContentManifest");
				if (styleProfileManifestNode == null)
				{
					return false;
				}
			}
			else
			{
				return false;
			}

			// The attribute must be present and parse as a bool ("true"/"False", any case). Any
			// other value makes bool.Parse throw to the caller.
			var showSourceMaterialBrowserNavigation =
				bool.Parse(styleProfileManifestNode.Attributes["ShowSourceMaterialBrowserNavigation"].Value);
			return showSourceMaterialBrowserNavigation;
		}

		public string GetContentManifestXmlPath()
		{
			try
			{
				// Uses the instance's own Keycode and profile id; a profile id of 0 means no style
				// profile is set.
				if (string.IsNullOrEmpty(Keycode) || SecureAssessStyeProfileId == 0)
					return string.Empty;

				var styleProfileRootPath = GetStyleProfilePath(Keycode, SecureAssessStyeProfileId);

				var styleProfileManifestFile = styleProfileRootPath + "manifest.xml";
				var styleProfileManifest = XDocument.Load(styleProfileManifestFile);

				// Descendants searches the whole document. SingleOrDefault throws if more than one
				// element matches, and the catch below turns that into an empty result.
				var contentManifest = styleProfileManifest.Descendants(TagName.CONTENT_MANIFEST).SingleOrDefault();

				if (contentManifest == null)
				{
					return string.Empty;
				}

				var guidAttribute = contentManifest.Attribute("Guid");

				if (guidAttribute == null || string.IsNullOrEmpty(guidAttribute.Value))
				{
					return string.Empty;
				}

				// Read the file, create WebContent 
				var webContentFile = styleProfileRootPath + "content_manifests\\" + guidAttribute.Value;
				// The Guid attribute is used directly as the file name inside the profile's
				// content_manifests folder.
				if (!File.Exists(webContentFile))
				{
					// This exception is caught by the handler below, so a missing file is logged
					// and the method returns an empty string.
					throw new FileNotFoundException(webContentFile + " does not exists");
				}

				return webContentFile;
			}
			catch (Exception ex)
			{
				// Every failure is logged and reported as an empty string, so callers see the same
				// result as "no content manifest".
				m_logger.LogError("GetContentManifestXmlPath: Execution Error: " + ex.Message, "CLocalExam.cs", "GetContentManifestXmlPath", 1002);
				return string.Empty;
			}
		}

		public string GetStyleProfileManifestXML(string keyCode, int styleProfileId)
		{
			try
			{
				var profileFilePath = GetStyleProfilePath(keyCode, styleProfileId);
				if (!File.Exists(profileFilePath + @"manifest.xml"))
				{
					// Thrown inside the try, so it passes through the catch, is logged, and is
					// rethrown with the same code.
					throw new CCoreException(EErrorCodes.EERROR_INVALID_NEXUSXML);
				}

				var manifestDoc = new XmlDocument();

				manifestDoc.Load(profileFilePath + @"manifest.xml");

				// The new element is appended inside an existing RootLocation element. If the
				// manifest has none, the created element is never attached and the returned XML
				// has no root location.
				var contentManifestNode = manifestDoc.SelectSingleNode("/StyleProfile/RootLocation");

				var rootLocation = manifestDoc.CreateElement("RootLocation");
				// Unlike GetStyleProfilePath, this value has no base directory prefix and passes
				// the profile id as a third format argument.
				rootLocation.InnerText = string.Format(ContentPathFormat,
					m_constants.Style_Profiles_Path,
					GetKeycodeSuffix(keyCode),
					styleProfileId);

				if (contentManifestNode != null)
				{
					contentManifestNode.AppendChild(rootLocation);
				}

				m_styleProfileManifest =
					new StyleProfile.StyleProfileManifest(manifestDoc.OuterXml, profileFilePath);

				SetSecureClientUISettingsFromStyleProfileManifest(m_styleProfileManifest);

				if (m_styleProfileManifest.ContentManifest != null)
				{
					// HideNextButton is copied only on this file-based path;
					// SetStyleProfileSetting does not set it.
					SecureClientUISettings.HideNextButton = m_styleProfileManifest.ContentManifest.HideNextButton;
				}

				return manifestDoc.OuterXml;

			}
			catch (Exception e)
			{
				m_logger.LogCriticalError(e.Message, "CLocalExam.cs", "GetExamSettingsManifestXml", 1003);
				// Callers see only this error code; the original message is kept in the critical
				// log.
				throw new CCoreException(EErrorCodes.EERROR_INVALID_NEXUSXML);
			}
		}

		/// <summary>
		/// The result always ends with a backslash, so callers append "manifest.xml" or
		/// "content_manifests\" directly.
		/// </summary>
		private string GetStyleProfilePath(string keyCode, int styleProfileId)
		{
            var keycodeSuffix = GetKeycodeSuffix(keyCode);
            var styleProfilesPath = m_constants.Style_Profiles_Path;
            var relativePath = string.Format(ContentPathFormat, styleProfilesPath, keycodeSuffix);
            var fullPath = AppDomain.CurrentDomain.BaseDirectory + relativePath;

            // For example, profile id 7 gives the base directory, then the formatted relative
            // path, then "7\".
            return string.Format(@"{0}{1}\", fullPath, styleProfileId);
        }
    
		protected string GetKeycodeSuffix(string keyCode)
		{
			// Returns the characters from index KeycodeSuffixLength onward and throws if the
			// keycode is shorter than that.
			return keyCode.Substring(KeycodeSuffixLength);
		}

		public void SetStyleProfileSetting(StyleProfile.StyleProfileSettings styleProfileSettings)
		{
			try
			{
				// Builds the manifest from in-memory settings rather than from manifest.xml, then
				// updates the same shared UI settings.
				m_styleProfileManifest = new StyleProfile.StyleProfileManifest(styleProfileSettings);
				SetSecureClientUISettingsFromStyleProfileManifest(m_styleProfileManifest);
				var styles = new  StyleProfile.Styles(styleProfileSettings.StyleSettings);
				var stylesJson = JsonConvert.SerializeObject(styles);
				// Any exception, including one raised by the styleSettingChanged handler, is
				// logged and rethrown as EERROR_INVALID_NEXUSXML.
				styleSettingChanged(stylesJson);
			}
			catch (Exception ex)
			{
				m_logger.LogCriticalError(ex.Message, "Local_CLocalExam", "SetStyleProfileSetting", 1004);
				throw new CCoreException(EErrorCodes.EERROR_INVALID_NEXUSXML);
			}
		}

		private void SetSecureClientUISettingsFromStyleProfileManifest(StyleProfile.StyleProfileManifest styleProfileManifest)
		{
			StyleProfile.ContentManifest contentManifest = styleProfileManifest.ContentManifest;
			// With no content manifest, SecureClientUISettings keeps whatever values it already
			// had.
			if (contentManifest != null)
			{
				SecureClientUISettings.EnableAutoNavigation = styleProfileManifest.ContentManifest.EnableAutoNavigation;
				SecureClientUISettings.EnableContextMenu = styleProfileManifest.ContentManifest.EnableContextMenu;
				SecureClientUISettings.DigitFontSize = styleProfileManifest.ContentManifest.DigitFontSize;
				SecureClientUISettings.TextFontSize = styleProfileManifest.ContentManifest.TextFontSize;
				SecureClientUISettings.IsDriverConfigurationEnabled = styleProfileManifest.ContentManifest.IsDriverConfigurationEnabled;
				SecureClientUISettings.PersistVolumeSlider = styleProfileManifest.ContentManifest.PersistVolumeSlider;
				SecureClientUISettings.AlwaysOpenSourceMaterialInPopup =
					styleProfileManifest.ContentManifest.AlwaysOpenSourceMaterialInPopup;
				// shortcutWithValue is true when ProfileShortcuts is null, so existing shortcuts
				// are replaced only when the profile supplies some.
				var shortcutWithValue =
					styleProfileManifest.ContentManifest.ProfileShortcuts == null;
				if (!shortcutWithValue)
				{
					SecureClientUISettings.Shortcuts =
						styleProfileManifest.ContentManifest.ProfileShortcuts.Shortcuts;
				}
			}
		}

		/// <summary>
		/// Returns an empty string when there is no row or a required field is missing. Parse and
		/// lookup failures become CCoreException.
		/// </summary>
		public string GetExamInstanceStatusFromLocal(string keycode)
		{
			string examInstanceStatusJson = String.Empty;
			try
			{
				DataTable dt = m_data.ValidateKeyCode(keycode);

				String examStatusJson = String.Empty;
                int remainingDuration;
                bool hasRemoteViewResult;
                bool incompatibleResult;
                string CASS = String.Empty;
                string contentUrl = String.Empty;

                if (dt.Rows.Count > 0)
				{
					examStatusJson = dt.Rows[0]["ExamStatusJSON"].ToString();
					contentUrl = dt.Rows[0]["ContentUrl"].ToString();
					CASS = dt.Rows[0]["CASS"].ToString();

					// Failed parses fall back to 0 and false, and those defaults appear in the
					// output.
					int.TryParse(dt.Rows[0]["RemainingTime"].ToString(), out remainingDuration);
					bool.TryParse(dt.Rows[0]["HasRemoteViewEvidence"].ToString(), out hasRemoteViewResult);
					bool.TryParse(dt.Rows[0]["IncompatibilityDetected"].ToString(), out incompatibleResult);

					if (string.IsNullOrEmpty(examStatusJson) || string.IsNullOrEmpty(contentUrl) || string.IsNullOrEmpty(CASS) || remainingDuration == -1)
						return "";

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(CASS);

					var status = new StringBuilder();

                    // The quotes are doubled literally. RemainingTime 90, Permitted 3 and both
                    // flags false give: """ExamStatus""": {""CODE"": 90,""Message"":
                    // ""3"",""HasRemoteViewEvidence"": False,""IncompabilityDetected"": False}.
                    status.Append("\"\"\"ExamStatus\"\"\": {");

                    status.Append("\"\"CODE\"\": " + remainingDuration.ToString() + ",");

                    // If CASS has no Attempts/Permitted node, SelectSingleNode returns null.
                    // InnerText then throws, and the general handler below catches it.
                    status.Append("\"\"Message\"\": \"\"" + xmlDoc.DocumentElement.SelectSingleNode("//Attempts/Permitted").InnerText + "\"\"" + ",");

                    status.Append("\"\"HasRemoteViewEvidence\"\": " + hasRemoteViewResult.ToString() + ",");

                    status.Append("\"\"IncompabilityDetected\"\": " + incompatibleResult.ToString() + "}");

                    examInstanceStatusJson = status.ToString();
				}
			}
			catch (XmlException xmlEx)
			{
				// Malformed CASS XML and every other failure map to the same error code and differ
				// only in the logged code.
				m_logger.LogCriticalError(xmlEx.Message, "CLocalExam.cs", "ReadExamInstanceStatusAsync", 1005);
				throw new CCoreException(EErrorCodes.EERROR_FAILEDTO_READEXAMINSTANCESTATUS);
			}
			catch (Exception ex)
			{
				m_logger.LogCriticalError(ex.Message, "CLocalExam.cs", "ReadExamInstanceStatusAsync", 1006);
				throw new CCoreException(EErrorCodes.EERROR_FAILEDTO_READEXAMINSTANCESTATUS);
			}
			return examInstanceStatusJson;
		}
	}
}
