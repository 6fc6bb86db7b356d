/*
 * Keeps a Flash Player trust file that lists folder paths, one per line, and registers the
 * application in the registry for https and file links. Callers pass file paths. GetDirective
 * reduces each path to its folder, and the writer helper unescapes it, so the stored entries are
 * plain directory paths. Every write depends on an index: index zero overwrites the file and later
 * indexes append, so a list written in order replaces the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using SecureClientInitialRun.RegistryUpdate;
using SecureClientInitialRun.SurpassViewer;

namespace ZALNOLIA.Surpass.SecureClient.SurpassViewer
{
    public class SurpassViewerHandler
    {
        /// <summary>
        /// These paths are joined by direct string concatenation; Path.Combine given one argument
        /// returns it unchanged.
        /// </summary>
        public static string CefSharpUserCachePath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"CefSharpUserCache");
        public static string FlashPlayerTrustFolder = Path.Combine(CefSharpUserCachePath + @"FlashUserData");
        public static string FlashPlayerTrustFilename = FlashPlayerTrustFolder + @"FlashPlayerTrust.cfg";

        public SurpassViewerHandler()
        {
            // Creates the trust folder before any write to the trust file.
            Directory.CreateDirectory(FlashPlayerTrustFolder);
        }

        public string GetTrustedFilePath()
        {
            return FlashPlayerTrustFilename;
        }

        public void DeleteTrustedFolderReference(string filePath)
        {
            try
            {
                var flashTrustSavedList = File.ReadAllLines(FlashPlayerTrustFilename);
                filePath = GetEscapedFile(GetDirective(filePath));
                // Entries are compared exactly, so a line that differs only in case or a trailing
                // slash is kept. For lines A, B and C with B removed, A is written at index 0
                // (overwrite) and C at index 1 (append).
                var filteredList = flashTrustSavedList.Where(fileName => fileName != filePath).ToArray();
                if (filteredList.Length > 0)
                {
                    for (int i = 0; i < filteredList.Length; i++)
                    {
                        WriteAllTrustedFilesOutWithDirectories(filteredList[i], i);
                    }
                }
                else
                {
                    // With nothing left, the file is overwritten with a single empty line rather
                    // than deleted.
                    WriteAllTrustedFilesOutWithDirectories(string.Empty, 0);
                }
            }
            catch (Exception ex)
            {
                // A missing trust file or a path that Uri cannot parse ends here, and the file
                // keeps whatever was written before the failure.
                Logger.GetInstance().LogError(ex.Message, "DeleteTrustedFolderReference", "Flash Player Trust File is null needed for execution", 89);
            }
        }

        public bool IsSurpassViewerExtension(string path)
        {
            string extension;
            Uri uriResult = null;
            Uri.TryCreate(path, UriKind.Absolute, out uriResult);
            if (uriResult != null && uriResult.IsFile)
            {
                extension = new FileInfo(uriResult.AbsolutePath).Extension;
            }
            else
            {
                return false;
            }
            if (extension != null)
            {
                if (extension.Equals(@".Surpass"))
                {
                    return true;
                }
            }
            return false;
        }

        public void AddedRegitryKeysForSurpassMoniker()
        {
            UpdateRegistry updateRegistryHandler = new UpdateRegistry();
            SurpassViewerArgumentHandler surpassViewerArgumentHandler = new SurpassViewerArgumentHandler();

            var applicationLocation =
                updateRegistryHandler.GetApplicationLocation(SecureClientInitialRun.RegistryUpdate.Constants.SECURECLIENT);

            var keyValuePairs = surpassViewerArgumentHandler.GetKeysWeb();
            var subKeys = surpassViewerArgumentHandler.GetSubKeysWeb(applicationLocation);
            updateRegistryHandler.Update(@"https", @"Secure Client with Surpass", keyValuePairs, subKeys);

            keyValuePairs = surpassViewerArgumentHandler.GetKeysFile();
            updateRegistryHandler.Update(@"File", @"Secure Client with Surpass", keyValuePairs, subKeys);
        }

        public void AddTrustedReferenceListWithAbsolutePath(List<string> folderReferences)
        {
            try
            {
                int i = 0;
                // The first folder overwrites the trust file and the rest append, so an empty list
                // leaves the file unchanged.
                folderReferences.ForEach(a => { WriteAllTrustedFilesOutWithDirectories(GetDirective(a), i++); });
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "AddTrustedReferenceWithAbsolutePath", "Flash Player Trust File is null needed for execution", 65);
            }

        }

        private string GetEscapedFile(string file)
        {
            return Uri.UnescapeDataString(file);
        }

        private string GetDirective(string file)
        {
            // Uri.AbsolutePath gives the folder in escaped form, so "C:\My Exams" becomes
            // "C:/My%20Exams". GetEscapedFile later turns it back into "C:/My Exams".
            return new Uri(Path.GetDirectoryName(new Url(file).Path)).AbsolutePath;
        }

        private void WriteAllTrustedFilesOutWithDirectories(string file, int lineNumber)
        {
            file = GetEscapedFile(file);
            if (lineNumber <= 0)
            {
                File.WriteAllText(FlashPlayerTrustFilename, file + Environment.NewLine);
                return;
            }
            File.AppendAllText(FlashPlayerTrustFilename, file + Environment.NewLine);
        }
    }
}
