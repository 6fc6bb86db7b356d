/*
 * Downloads a style profile zip for an exam and unpacks it into a per-profile folder under the
 * application base directory. It reuses that folder when its manifest already matches the
 * requested item bank id and version. Otherwise it cleans the folder and fetches the archive from
 * the assessment service. Before extraction, the archive's manifest.xml names a content manifest
 * entry, and that entry is rewritten in place by ContentManifest. The class also passes report URL
 * requests through to the same service, but only while a connection is reported.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using SecureClient.Common;
using SecureClientCore.AssessmentService;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Utility;
using SecureClientCore.Web;

namespace SecureClientCore.StyleProfile
{
    /// <summary>
    ///     This class is responsible to download Style Profile and store it on file system.
    /// </summary>
    public class CStyleProfileController : IStyleProfileController
    {
        /// <summary>
        /// Matched by substring against zip entry names, so an entry only has to contain this text
        /// to count.
        /// </summary>
        private const string ManifestFileName = "manifest.xml";
        private const string ContentManifestFileAttributeName = "file";
        /// <summary>
        /// Used both as the XML element name read from manifest.xml and as a substring filter on
        /// archive entry names.
        /// </summary>
        private const string ContentManifestNodeName = "contentmanifest";

        private readonly IStorage m_fileStorage;
        private readonly IServiceFactory m_serviceFactory;
        private readonly IConstants m_constants;
        private readonly ILogger m_logger;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CStyleProfileController" /> class.
        /// </summary>
        /// <param name="serviceFactory"> The service factory. </param>
        /// <param name="storage"> The file storage. </param>
        /// <param name="constants"> The constants. </param>
        /// <param name="logger"> The logger. </param>
        public CStyleProfileController(IServiceFactory serviceFactory, IStorage storage, IConstants constants, ILogger logger)
        {
            m_serviceFactory = serviceFactory;
            m_logger = logger;
            m_constants = constants;
            m_fileStorage = storage;
        }

        /// <summary>
        ///     Download the style profile from the web service and save it to system file.
        /// </summary>
        /// <param name="token">The authentication token.</param>
        /// <param name="keyCode">The secure assess exam URL key code.</param>
        /// <param name="secureAssessProfileId">The secure assess style profile identifier.</param>
        /// <param name="itemBankStyleProfileId">The item bank style profile identifier.</param>
        /// <param name="itemBankStyleProfileVersion">The item bank style profile version.</param>
        /// <returns>
        ///     The style profile folder path, or null when there is no style profile to download.
        /// </returns>
        public string DownloadStyleProfile(string token, string keyCode, int secureAssessProfileId, int itemBankStyleProfileId, int itemBankStyleProfileVersion)
        {
            // A null key code or a non-positive profile id means there is no profile, so nothing
            // is touched on disk.
            if (keyCode == null || secureAssessProfileId <= 0)
                return null;

            // Drops the first six characters, so the key code must be at least six long or
            // Substring throws. For example, "ABCDEF12" gives the folder "12".
            var childFolder = keyCode.Substring(6);
            var rootPath = string.Format(@"{0}\{1}", m_constants.Style_Profiles_Path, childFolder);
            // The relative root is appended straight onto BaseDirectory with no separator
            // inserted. The profile id then becomes the last folder, e.g. ...\12\42 for id 42.
            var deliveryAppsPath = AppDomain.CurrentDomain.BaseDirectory + rootPath;
            var styleProfileBasePath = string.Format(@"{0}\{1}", deliveryAppsPath, secureAssessProfileId);
            var manifestPath = Path.Combine(styleProfileBasePath, CStyleProfileController.ManifestFileName);

            // A cached manifest short-circuits the download only when storage confirms it matches
            // the requested item bank id and version. A mismatch wipes the folder so stale files
            // don't mix with the new ones.
            if (m_fileStorage.FileExists(manifestPath))
            {
                if (!m_fileStorage.StyleProfileExists(manifestPath, itemBankStyleProfileId, itemBankStyleProfileVersion))
                    m_fileStorage.CleanItemDirectory(styleProfileBasePath);
                else
                    return styleProfileBasePath;
            }

            // Throws on any download or save failure, so reaching the return means the folder was
            // written.
            RetrieveStyleProfile(token, keyCode, secureAssessProfileId, styleProfileBasePath);

            return styleProfileBasePath;
        }

        /// <summary>
        ///     Gets the style profile report URL.
        /// </summary>
        /// <param name="token">The access token.</param>
        /// <param name="keyCode">The secure assess exam URL key code.</param>
        /// <param name="examInstance">The exam instance.</param>
        /// <param name="hash">Question paper hash.</param>
        /// <returns></returns>
        public string GetStyleProfileReportUrl(string token, string keyCode, int examInstance, string hash)
        {
            // Fails fast with a generic error instead of calling the service while offline.
            if (!CConnection.GetInstance().IsConnected)
                throw new CCoreException(EErrorCodes.SA_ERROR_UNEXPECTED_ERROR);

            return m_serviceFactory.GetAssessmentService(keyCode).GetStyleProfileReportUrl(token, examInstance, hash);
        }

        /// <summary>
        /// Returns the file attribute of the first contentmanifest element, or null when the
        /// element or attribute is absent.
        /// </summary>
        private static string ExtractStyleProfileName(XDocument styleProfileManifest)
        {
            var contentManifestNode = styleProfileManifest.Descendants(ContentManifestNodeName).FirstOrDefault();
            if (contentManifestNode == null)
                return null;

            var contentManifestFileAttribute = contentManifestNode.Attribute(ContentManifestFileAttributeName);
            if (contentManifestFileAttribute == null)
                return null;

            return contentManifestFileAttribute.Value;
        }

        private void RetrieveStyleProfile(string token, string key, int styleProfileId, string styleProfilePath)
        {
            // Guards direct callers; a non-positive id skips the download without error.
            if (styleProfileId <= 0)
                return;

            var styleProfileDownload = m_serviceFactory.GetAssessmentService(key).DownloadStyleProfile(token, styleProfileId);

            // A missing response or missing Return payload is treated as a failure and logged
            // before throwing.
            if (styleProfileDownload?.Return == null)
            {
                m_logger.LogCriticalError("STYLE PROFILE DOWNLOAD RETURNED NO DATA", nameof(CStyleProfileController), nameof(RetrieveStyleProfile));
                throw new CCoreException(EErrorCodes.SA_ERROR_UNEXPECTED_ERROR);
            }

            if (styleProfileDownload.Return.ZipFileData.Length > 0)
            {
                try
                {
                    // Directory creation and extraction share one handler, so an extraction
                    // failure also surfaces as CL_ERROR_CANNOT_CREATE_DIRECTORY, with the original
                    // message kept only in the log.
                    m_fileStorage.CreateDirectory(styleProfilePath);
                    ExtractStyleProfileZipFile(styleProfileDownload.Return.ZipFileData, styleProfilePath);
                }
                catch (Exception exception)
                {
                    m_logger.LogCriticalError("FAILED To SAVE STYLE PROFILE ID=" + styleProfileId + ", error=" + exception.Message, nameof(CStyleProfileController), nameof(RetrieveStyleProfile));
                    throw new CCoreException(EErrorCodes.CL_ERROR_CANNOT_CREATE_DIRECTORY);
                }
            }
            else
            {
                m_logger.LogCriticalError("STYLE PROFILE DOWNLOAD RETURNED NO DATA", nameof(CStyleProfileController), nameof(RetrieveStyleProfile));
                throw new CCoreException(EErrorCodes.SA_ERROR_UNEXPECTED_ERROR);
            }
        }

        private void ExtractStyleProfileZipFile(byte[] profileZipData, string outputPath)
        {
            // Update mode needs a readable, writable, seekable stream, so the bytes are copied
            // into an expandable MemoryStream.
            using (var stream = CreateWritableStream(profileZipData))
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Update))
            {
                // When no entry name contains "contentmanifest", the method returns and no files
                // are extracted at all.
                var contentManifestEntry = archive.Entries.Where(a => a.Name.Contains(ContentManifestNodeName));
                if (!contentManifestEntry.Any())
                    return;

                // Rewriting happens before extraction, so the files written to disk carry the
                // replaced data.
                ReplaceContentManifestShortcutKeyNode(contentManifestEntry);

                // Only entry.Name is used, so folder parts of entry paths are dropped and existing
                // files are overwritten.
                foreach (var entry in archive.Entries)
                    entry.ExtractToFile(Path.Combine(outputPath, entry.Name), true);
            }
        }

        private static MemoryStream CreateWritableStream(byte[] data)
        {
            var stream = new MemoryStream();
            stream.Write(data, 0, data.Length);
            // Rewinds after writing so ZipArchive reads the archive from its start.
            stream.Position = 0;
            return stream;
        }

        private static void ReplaceContentManifestShortcutKeyNode(System.Collections.Generic.IEnumerable<ZipArchiveEntry> contentManifestEntry)
        {
            XDocument styleProfileManifest;
            // Reaches the archive through the first content-manifest entry and opens the first
            // entry whose name contains manifest.xml; First throws when there is none.
            using (var reader = new StreamReader(contentManifestEntry.First().Archive.Entries.First(a => a.Name.Contains(ManifestFileName)).Open()))
            {
                styleProfileManifest = XDocument.Load(reader);

                // Without a file name in manifest.xml there is nothing to rewrite, and the archive
                // is left as downloaded.
                var contentManifestName = ExtractStyleProfileName(styleProfileManifest);
                if (string.IsNullOrEmpty(contentManifestName))
                    return;

                var contentManifestFile = contentManifestEntry.FirstOrDefault(a => a.Name.Contains(contentManifestName));
                if (contentManifestFile == null)
                    return;

                // The entry is looked up by its exact full name and opened in update mode, so
                // ReplaceShortcutKeysNodeByEncryptedData changes its contents inside the archive.
                using (var open = contentManifestFile.Archive.GetEntry(contentManifestName).Open())
                    ContentManifest.ReplaceShortcutKeysNodeByEncryptedData(open);
            }
        }
    }
}
