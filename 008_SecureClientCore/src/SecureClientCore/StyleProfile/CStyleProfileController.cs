/*
 * Resolves the local folder for a key code and SecureAssess profile. It reuses that folder when
 * the stored manifest already matches the requested item bank style profile id and version;
 * otherwise it clears the folder and downloads the profile as a zip from the assessment service.
 * The zip is opened in memory, and its content manifest entry is passed to ContentManifest for
 * rewriting before every entry is extracted flat into the folder. Download failures are logged
 * with the service ErrorID and surface as CCoreException. The report URL call works only while the
 * connection singleton reports connected.
 */
namespace SecureClientCore.StyleProfile
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    using SecureClient.Common;

    using SecureClientCore.AssessmentService;
    using SecureClientCore.Data.FileStorage;
    using SecureClientCore.Utility;
    using SecureClientCore.Web;

    public class CStyleProfileController : IStyleProfileController
    {
        private const string ManifestFileName = "manifest.xml";

        private const string ContentManifestFileAttributeName = "file";

        private const string ContentManifestNodeName = "contentmanifest";

        /// <summary>
        /// Substring from index 0 returns the whole key code, so the folder is named after the full
        /// key code.
        /// </summary>
        private const int KeyCodeFolderStartIndex = 0;

        /// <summary>
        /// The trailing backslash lets ProfileFolderFormat append the profile id directly without
        /// adding a separator.
        /// </summary>
        private const string KeyCodeFolderFormat = "{0}{1}\\";

        private const string ProfileFolderFormat = "{0}{1}";

        private readonly IStorage m_fileStorage;

        private readonly IServiceFactory m_serviceFactory;

        private readonly IConstants m_constants;

        private readonly ILogger m_logger;

        public CStyleProfileController(
            IServiceFactory serviceFactory,
            IStorage storage,
            IConstants constants,
            ILogger logger)
        {
            m_fileStorage = storage;
            m_serviceFactory = serviceFactory;
            m_constants = constants;
            m_logger = logger;
        }

        /// <summary>
        /// Returns null when keyCode is null or the profile id is not positive. Otherwise it
        /// returns the folder path, either from the cache or after a download that throws
        /// CCoreException on failure.
        /// </summary>
        public string DownloadStyleProfile(
            string token,
            string keyCode,
            int secureAssessProfileId,
            int itemBankStyleProfileId,
            int itemBankStyleProfileVersion)
        {
            if (keyCode == null || secureAssessProfileId <= 0)
            {
                return null;
            }

            string keyCodeFolder = keyCode.Substring(KeyCodeFolderStartIndex);
            string stylesPath = m_constants.Style_Profiles_Path;
            // Example: with Style_Profiles_Path "Styles\" and key code "K1", relativePath is
            // "Styles\K1\". With profile id 42 the profile folder becomes BaseDirectory +
            // "Styles\K1\42".
            string relativePath = string.Format(KeyCodeFolderFormat, stylesPath, keyCodeFolder);
            string absolutePath = AppDomain.CurrentDomain.BaseDirectory + relativePath;
            string profileDirectory = string.Format(ProfileFolderFormat, absolutePath, secureAssessProfileId);
            string manifestPath = Path.Combine(profileDirectory, ManifestFileName);

            // The manifest file marks a cached profile. When it exists but the item bank id or
            // version does not match, the folder is emptied first, because extraction refuses to
            // overwrite files that are already there.
            if (m_fileStorage.FileExists(manifestPath))
            {
                if (m_fileStorage.StyleProfileExists(manifestPath, itemBankStyleProfileId, itemBankStyleProfileVersion))
                {
                    return profileDirectory;
                }

                m_fileStorage.CleanItemDirectory(profileDirectory);
            }

            DownloadStyleProfileFromSa(token, keyCode, secureAssessProfileId, profileDirectory);

            return profileDirectory;
        }

        /// <summary>
        /// Throws UnSecuredConnection when not connected instead of calling the service, which is
        /// chosen by key code.
        /// </summary>
        public string GetStyleProfileReportUrl(string token, string keyCode, int examInstance, string hash)
        {
            if (!CConnection.GetInstance().IsConnected)
            {
                throw new CCoreException(EErrorCodes.UnSecuredConnection);
            }

            return m_serviceFactory.GetAssessmentService(keyCode).GetStyleProfileReportUrl(token, examInstance, hash);
        }

        /// <summary>
        /// Returns the file attribute of the first contentmanifest element found at any depth, or
        /// null when either the element or the attribute is absent.
        /// </summary>
        private static string GetContentManifestFileName(XDocument manifestDoc)
        {
            var contentManifestNode = manifestDoc.Descendants("contentmanifest").FirstOrDefault();

            if (contentManifestNode != null)
            {
                var contentManifestAttribute = contentManifestNode.Attribute("file");
                if (contentManifestAttribute != null)
                {
                    return contentManifestAttribute.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Fails in three ways, each logged first: no payload, empty zip data (both reported as
        /// UnSecuredConnection), and any exception while creating the folder or unzipping (reported
        /// as FailedToDownloadManifestFile).
        /// </summary>
        private void DownloadStyleProfileFromSa(string token, string keyCode, int secureAssessProfileId, string directory)
        {
            if (secureAssessProfileId <= 0)
            {
                return;
            }

            CWebServiceReturnOfStyleProfileDownload styleProfileReturnMessage =
                m_serviceFactory.GetAssessmentService(keyCode).DownloadStyleProfile(token, secureAssessProfileId);

            StyleProfileDownload styleProfileDownload = styleProfileReturnMessage.Return;

            if (styleProfileDownload == null)
            {
                m_logger.LogCriticalError(
                    "Retries.Execution.StyleProfile",
                    "Retries.Execution.Download",
                    "Retries.Execution.Failed",
                    styleProfileReturnMessage.ErrorID);

                throw new CCoreException(EErrorCodes.UnSecuredConnection);
            }

            if (styleProfileReturnMessage.Return.ZipFileData.Length != 0)
            {
                try
                {
                    // The folder must exist before UnzipFiles, because extraction writes straight
                    // into it.
                    m_fileStorage.CreateDirectory(directory);
                    UnzipFiles(styleProfileReturnMessage.Return.ZipFileData, directory);
                }
                catch (Exception exception)
                {
                    // Covers unzip errors such as a zip with no manifest.xml entry or a file that
                    // already exists, and rethrows them as a single error code.
                    m_logger.LogCriticalError($"{"Retries.Indicator.SecureAssessProfileID"}{secureAssessProfileId}{"Retries.Indicator.ManifestData"}{exception.Message}", "Retries.Execution.StyleProfile", "Retries.Execution.Failed", styleProfileReturnMessage.ErrorID);
                    throw new CCoreException(EErrorCodes.FailedToDownloadManifestFile);
                }

                return;
            }

            m_logger.LogCriticalError(
                "Retries.Execution.StyleProfile",
                "Retries.Execution.Download",
                "Retries.Execution.Failed",
                styleProfileReturnMessage.ErrorID);

            throw new CCoreException(EErrorCodes.UnSecuredConnection);
        }

        private void UnzipFiles(byte[] styleProfileData, string directory)
        {
            using (var zipFileStream = new MemoryStream(styleProfileData))
            {
                // Update mode lets ProcessXmlFiles open the content manifest entry as a writable
                // stream. That call runs before the extraction loop, so the extracted file holds
                // whatever ReplaceShortcutKeysNodeByEncryptedData leaves in the entry.
                var zip = new ZipArchive(zipFileStream, ZipArchiveMode.Update);

                // Matches any entry whose name contains ".xml" anywhere. The query is deferred and
                // is evaluated again inside ProcessXmlFiles.
                var importantFiles = zip.Entries.Where(t => t.Name.Contains(".xml"));
                if (importantFiles.Any())
                {
                    ProcessXmlFiles(importantFiles);
                }

                foreach (var entry in zip.Entries)
                {
                    // Only entry.Name is used, so any folder structure inside the zip is
                    // flattened. With overwrite set to false, ExtractToFile throws IOException
                    // when a file of that name already exists.
                    entry.ExtractToFile(Path.Combine(directory, entry.Name), false);
                }
            }
        }

        private static void ProcessXmlFiles(IEnumerable<ZipArchiveEntry> zipArchiveEntries)
        {
            // First throws InvalidOperationException when no entry name contains "manifest.xml",
            // even if other XML entries exist; the caller reports this as a failed download.
            using (var sr = new StreamReader(zipArchiveEntries.First(t => t.Name.Contains("manifest.xml")).Open()))
            {
                var manifestDoc = XDocument.Load(sr);
                string fileName = GetContentManifestFileName(manifestDoc);
                // A manifest with no content manifest file reference leaves the archive unchanged.
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                // Matching is by substring: for file "cm.xml", an earlier entry named "old_cm.xml"
                // would also match.
                var contentManifestEntry =
                    zipArchiveEntries.FirstOrDefault(a => a.Name.Contains(fileName));

                if (contentManifestEntry == null)
                {
                    return;
                }

                // The entry is fetched again through the archive by its exact full name, and the
                // stream opened from it is writable in Update mode.
                var contentManifestStream =
                    contentManifestEntry.Archive.GetEntry(
                                    fileName).Open();
                using (contentManifestStream)
                {
                    ContentManifest.ReplaceShortcutKeysNodeByEncryptedData(contentManifestStream);
                }
            }
        }
    }
}
