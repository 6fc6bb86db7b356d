/*
 * Reads a keycode's local exam record and its on-disk style-profile files to decide how an exam
 * should start, and pushes profile-driven options into SecureClientUISettings.
 * CheckExamIsAdvOrHasLocalDataWhenOnline and GetExamInstanceStatusFromLocal both query
 * m_data.ValidateKeyCode and work only from the returned row data. The first of them also sets
 * m_examCacheMode and m_examAlreadyDownloaded. The style-profile methods resolve a folder from the
 * keycode text after its sixth character plus the profile id. GetStyleProfileManifestXML and
 * SetStyleProfileSetting each replace m_styleProfileManifest and then call
 * SetStyleProfileUISettings, so whichever runs last decides the shared UI settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Surpass.Common;
using Surpass.Common.Utility;
using Surpass.Common.Errors;
using System.Data;
using SecureClientCore.StyleProfile;
using SecureClientCore.Utility;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace SecureClientCore.Local
{
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {

        /// <summary>
        /// This method used to get the status of the exam when the App started in online mode.
        /// </summary>
        public EExamLocalDataState CheckExamIsAdvOrHasLocalDataWhenOnline(string keycode)
        {
            int appRunnerPid = -1, examStatus = -1;
            string storageKey = string.Empty, encodedExam = string.Empty, encryptedContent = string.Empty;

            // Only the first returned row is read below; any further rows are ignored.
            DataTable dtLocalDataState = m_data.ValidateKeyCode(keycode);

            // no local data, treat it as a new delivery
            if (dtLocalDataState.Rows.Count == 0)
            {
                // Every return path sets m_examCacheMode to 0; only m_examAlreadyDownloaded and
                // the returned state differ between branches.
                m_examCacheMode = 0;

                m_examAlreadyDownloaded = (int)EExamAlreadyDownloaded.No;
                return EExamLocalDataState.NoLocalData;
            }

            DataRow row = dtLocalDataState.Rows[0];
            // When the column text is not an integer, TryParse leaves 0 rather than -1, so such a
            // PID is treated as present by the check below.
            int.TryParse(row["PID"].ToString(), out appRunnerPid);
            int.TryParse(row["ExamStatus"].ToString(), out examStatus);
            storageKey = row["StorageKey"].ToString();
            encodedExam = row["EncodedExamName"].ToString();
            encryptedContent = row["EncryptedContent"].ToString();

            // check local exam data if already purged
            // e.g. 1. encodedExam is empty if all the file are already deleted
            // e.g. 2. appRunnerPid = -1 if exam is already closed and after closing, the managed agents also deleted the file but still not purged in DB
            if (string.IsNullOrEmpty(storageKey) ||
                string.IsNullOrEmpty(encodedExam) ||
                string.IsNullOrEmpty(encryptedContent) ||
                appRunnerPid == -1)
            {
                m_examCacheMode = 0;

                m_examAlreadyDownloaded = (int)EExamAlreadyDownloaded.No;
                return EExamLocalDataState.NoLocalData;
            }


            // if exam was downloaded and is primed, set the status as EXAM_IS_PRIMED
            if (examStatus == (int)EExamStatus.PRIMED_SCOREONLY)
            {
                // A primed score-only status is reported as AdvancedData, with the downloaded flag
                // set to Yes.
                m_examCacheMode = 0;

                m_examAlreadyDownloaded = (int)EExamAlreadyDownloaded.Yes;
                return EExamLocalDataState.AdvancedData;
            }

            // otherwise, the local data is residual
            else
            {
                m_examCacheMode = 0;
            }

            // Any other status, given that all record fields are filled, counts as cached residual
            // data and is still flagged as downloaded.
            m_examAlreadyDownloaded = (int)EExamAlreadyDownloaded.Yes;

            return EExamLocalDataState.CachedData;
        }

        /// <summary>
        /// Has an empty body, so it does nothing unless a derived class overrides it.
        /// </summary>
        public virtual void MarkHtmlExam(string keyCode)
        {
        }

        /// <summary>
        /// Gets whether source material browser is shown
        /// </summary>
        public bool GetIsSourceMaterialBrowserNavigationShownFromStyleProfile(string keyCode, int styleProfileId)
        {
            // Checking for the file first means a missing manifest yields false instead of the
            // exception GetStyleProfileManifestXML throws in that case.
            string manifest_StyleProfile_Path = GetStyleProfilePath(keyCode, styleProfileId) + "Manifest_StyleProfile.xml";
            if (File.Exists(manifest_StyleProfile_Path))
            {
                // This call also rebuilds m_styleProfileManifest and reapplies the UI settings as
                // a side effect, and the XML it returns already contains the appended
                // stylProflePth element.
                string _xml = GetStyleProfileManifestXML(keyCode, styleProfileId);
                var _doc = new XmlDocument();
                if (!string.IsNullOrEmpty(_xml))
                {
                    _doc.LoadXml(_xml);
                    var _node = _doc.SelectSingleNode(@"//cnt_mnft/c_itm_src_expln/sfl_stg");
                    // Only a missing sfl_stg node returns false; a missing
                    // atch_cs_srr_bws_sh_sty_flg attribute or text other than true/false makes
                    // this line throw.
                    if (null != _node)
                        return Boolean.Parse(_node.Attributes["atch_cs_srr_bws_sh_sty_flg"].Value);
                }
            }
            return false;
        }
        /// <summary>
        /// Get the content manifest file path under the style profile folder.
        /// </summary>
        public string GetContentManifestXmlPath()
        {
            string contentManifestPath;
            try
            {
                // Works from the instance's Keycode and SecureAssessStyeProfileId; an empty
                // keycode or an id of 0 returns an empty string without touching the disk.
                if (string.IsNullOrEmpty(Keycode)
                    || SecureAssessStyeProfileId == 0)
                {
                    return string.Empty;
                }
                string styleProfilePath = GetStyleProfilePath(Keycode, SecureAssessStyeProfileId);
                // XDocument.Load throws if the style profile XML is missing or malformed, and the
                // catch below turns that into a logged empty result.
                var _styleProfileFile = System.Xml.Linq.XDocument.Load($"{styleProfilePath}{Constants.STYLEPROFILE_XML_FILE_NAME}");
                // SingleOrDefault throws when more than one stl_prfl_stng element exists, which
                // also ends in the catch.
                var _styleProfileSetting = _styleProfileFile.Descendants("stl_prfl_stng").SingleOrDefault();
                if (_styleProfileSetting == null)
                {
                    return string.Empty;
                }
                var transformType = _styleProfileSetting.Attribute("tr_of_stl_prf_set_typ");
                if (transformType == null) // not transform styleprofile, abort
                {
                    return string.Empty;
                }
                // The attribute value is a file name under the profile's stls folder: profile path
                // .../1234/7/ with value x.xml gives .../1234/7/stls/x.xml.
                contentManifestPath = $"{styleProfilePath}stls/{transformType.Value}";
                if (!File.Exists(contentManifestPath))
                {
                    // Thrown only to reach the catch below, so a missing file is logged and the
                    // caller still receives an empty string rather than an exception.
                    throw new FileNotFoundException($"{contentManifestPath} not exists.");
                }
            }
            catch (Exception e)
            {
                m_logger.LogError($"Error when loading content manifest under styleProfile folder - {e.Message}", this.GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, 1103);
                return string.Empty;
            }
            return contentManifestPath;
        }

        public string GetStyleProfileManifestXML(string keyCode, int styleProfileId)
        {
            try
            {
                string styleProfilePath = GetStyleProfilePath(keyCode, styleProfileId);
                string manifest_StyleProfile_Path = styleProfilePath + "Manifest_StyleProfile.xml";
                // Here a missing manifest is an error; it is caught below, logged, and rethrown
                // with the same error code as every other failure.
                if (!File.Exists(manifest_StyleProfile_Path))
                {
                    throw new CCoreException(EErrorCodes.NoExamSpecifiedForLaunchException);
                }

                var _styleProfileManifestDoc = new XmlDocument();
                _styleProfileManifestDoc.Load(manifest_StyleProfile_Path);
                XmlNode _styleProfileNode = _styleProfileManifestDoc.SelectSingleNode(@"//cnt_mnft/c_itm_src_expln/sfl_stg");
                // The element is always created but is attached only when the sfl_stg node exists.
                var styleProfilePathNode = _styleProfileManifestDoc.CreateElement("stylProflePth");
                if (_styleProfileNode != null)
                {
                    // Unlike GetStyleProfilePath this path has no base directory:
                    // Style_Profiles_Path Profiles, keycode suffix 1234 and id 7 give
                    // Profiles/1234/7/.
                    styleProfilePathNode.InnerText = string.Format(@"{0}/{1}/{2}/", m_constants.Style_Profiles_Path, GetKeycodeSuffix(keyCode), styleProfileId);
                    _styleProfileNode.AppendChild(styleProfilePathNode);
                }

                // The manifest is parsed from the augmented XML, so it sees the stylProflePth
                // element too.
                m_styleProfileManifest = new StyleProfileManifest(_styleProfileManifestDoc.OuterXml, styleProfilePath);
                SetStyleProfileUISettings(m_styleProfileManifest);

                if (m_styleProfileManifest.ContentManifest != null)
                {
                    // HideNextButton is set only here, not in SetStyleProfileUISettings, so
                    // SetStyleProfileSetting leaves its previous value in place.
                    SecureClientUISettings.HideNextButton = m_styleProfileManifest.ContentManifest.HideNextButton;
                }

                return _styleProfileManifestDoc.OuterXml;
            }
            catch (Exception e)
            {
                // Every failure, including the missing file, surfaces as
                // NoExamSpecifiedForLaunchException, so callers cannot tell the causes apart by
                // exception type.
                m_logger.LogCriticalError(e.Message, this.GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, 1104);
                throw new CCoreException(EErrorCodes.NoExamSpecifiedForLaunchException);
            }
        }

        private string GetStyleProfilePath(string keyCode, int styleProfileId)
        {
            var _basePath = m_constants.Style_Profiles_Path;
            var keycodeSuffix = GetKeycodeSuffix(keyCode);
            // The base directory string is joined directly to the relative part: base C:\App\,
            // Profiles, suffix 1234 and id 7 give C:\App\Profiles/1234/7/, and callers append file
            // names to the trailing slash.
            string _profileManifestRootPath = AppDomain.CurrentDomain.BaseDirectory + $"{_basePath}/{keycodeSuffix}";

            return $"{_profileManifestRootPath}/{styleProfileId}/";
        }

        protected string GetKeycodeSuffix(string keyCode)
        {
            // Drops the first six characters: ABCDEF1234 gives 1234 and a six-character keycode
            // gives an empty string; a shorter keycode throws ArgumentOutOfRangeException.
            return keyCode.Substring(6);
        }

        public void SetStyleProfileSetting(StyleProfileSettings styleProfileSettings)
        {
            try
            {
                // Builds the manifest from in-memory settings instead of disk files, then applies
                // it through the same UI-settings path as the file-based load.
                m_styleProfileManifest = new StyleProfileManifest(styleProfileSettings);
                SetStyleProfileUISettings(m_styleProfileManifest);
                // The style settings reach styleSettingChanged as JSON serialized from a Styles
                // object; an exception from building, applying or notifying is logged and rethrown
                // as NoExamSpecifiedForLaunchException.
                styleSettingChanged(JsonConvert.SerializeObject(new Styles(styleProfileSettings.StyleSettings)));
            }
            catch (Exception e)
            {
                m_logger.LogCriticalError(e.Message, this.GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, 1105);
                throw new CCoreException(EErrorCodes.NoExamSpecifiedForLaunchException);
            }
        }

        private void SetStyleProfileUISettings(StyleProfileManifest manifest)
        {
            // Without a content manifest nothing is changed, so earlier SecureClientUISettings
            // values stay in place.
            var contentManifest = manifest.ContentManifest;
            if (contentManifest != null)
            {
                SecureClientUISettings.AlwaysOpenSourceMaterialInPopup = manifest.ContentManifest.AlwaysOpenSourceMaterialInPopup;
            } 
            else
            {
                return;
            }
            SecureClientUISettings.IsDriverConfigurationEnabled = manifest.ContentManifest.IsDriverConfigurationEnabled;
            SecureClientUISettings.DigitFontSize = manifest.ContentManifest.DigitFontSize;
            SecureClientUISettings.TextFontSize = manifest.ContentManifest.TextFontSize;

            // Shortcuts are replaced only when the profile defines them; otherwise the earlier
            // shortcuts remain.
            if (manifest.ContentManifest.ProfileShortcuts != null)
            {
                SecureClientUISettings.Shortcuts = manifest.ContentManifest.ProfileShortcuts.Shortcuts;
            }

            SecureClientUISettings.EnableContextMenu = manifest.ContentManifest.EnableContextMenu;
            SecureClientUISettings.PersistVolumeSlider = manifest.ContentManifest.PersistVolumeSlider;
            SecureClientUISettings.EnableAutoNavigation = manifest.ContentManifest.EnableAutoNavigation;
        }

        /// <summary>
        /// This API is used by playback, to get exam status such as current items and time remaining 
        /// from local db.
        /// </summary>
        public string GetExamInstanceStatusFromLocal(string keycode)
        {
            int examId = 0, examInstanceId = 0, appRunnerPid = -1;
            string statusXml = string.Empty;

            try
            {
                DataTable dtLocalStatus = m_data.ValidateKeyCode(keycode);
                // Every row is visited, so with several rows the last one's values win; with no
                // rows statusXml stays empty and an empty string is returned.
                foreach (DataRow row in dtLocalStatus.Rows)
                {
                    int.TryParse(row["PID"].ToString(), out appRunnerPid);
                    int.TryParse(row["ExamId"].ToString(), out examId);
                    int.TryParse(row["ExamInstanceId"].ToString(), out examInstanceId);
                    bool.TryParse(row["IsDemoMode"].ToString(), out bool isDemoMode);
                    bool.TryParse(row["AutoLaunched"].ToString(), out bool autoLaunched);
                    statusXml = row["ExamStatusXml"].ToString();

                    // These flags are stored even when the method goes on to return an empty
                    // status.
                    m_examIsDemoMode = isDemoMode;
                    m_examIsAutoLaunched = autoLaunched;
                }

                // An empty status XML or keycode produces an empty result rather than an error.
                if (string.IsNullOrEmpty(statusXml)
                    || string.IsNullOrEmpty(keycode)
                    || string.IsNullOrEmpty(examId.ToString())
                    || examInstanceId == -1)
                {
                    statusXml = string.Empty;
                }
                else
                {
                    // The stored XML needs id, current_item and time_remaining children under its
                    // root; if one is missing, SelectSingleNode returns null, the InnerText read
                    // throws, and the catch below reports CriticalError.
                    XmlDocument _doc = new XmlDocument();
                    _doc.LoadXml(statusXml);

                    // Values are copied as InnerText without escaping: instance 42, id 5,
                    // current_item 3 and time_remaining 1200 give a status element with those four
                    // children in that order.
                    StringBuilder _xmlSB = new StringBuilder("");
                    _xmlSB.AppendLine("<status>");
                    _xmlSB.AppendLine(string.Concat("    <examInstanceId>", examInstanceId.ToString(), "</examInstanceId>"));
                    _xmlSB.AppendLine(string.Concat("    <id>", _doc.DocumentElement.SelectSingleNode(@"id").InnerText, "</id>"));
                    _xmlSB.AppendLine(string.Concat("    <current_item>", _doc.DocumentElement.SelectSingleNode(@"current_item").InnerText, "</current_item>"));
                    _xmlSB.AppendLine(string.Concat("    <time_remaining>", _doc.DocumentElement.SelectSingleNode(@"time_remaining").InnerText, "</time_remaining>"));
                    _xmlSB.AppendLine("</status>");

                    statusXml = _xmlSB.ToString();
                }
            }
            catch (System.Xml.XmlException xe)
            {
                // XML parse errors and all other failures are logged and rethrown as the same
                // CriticalError.
                m_logger.LogCriticalError(xe.Message, this.GetType().Name, "GetExamPresentationStatusFromLocal", (int)EventId.EXAMID_Logger);
                throw new CCoreException(EErrorCodes.CriticalError);
            }
            catch (Exception e)
            {
                m_logger.LogCriticalError(e.Message, this.GetType().Name, "GetExamPresentationStatusFromLocal", (int)EventId.EXAMID_Logger);
                throw new CCoreException(EErrorCodes.CriticalError);
            }
            return statusXml;
        }
    }
}
