using SecureClientCore.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Retrieves the path in the HTML package of an item
    /// </summary>
    public class HtmlPackagePathUtility
    {
        /// <summary>
        /// Dictionary for File data
        /// </summary>
        private static readonly Dictionary<string, MemoryStream> fileData;

        /// <summary>
        /// Field to hold the instance of EncryptionConstants class
        /// </summary>
        private static readonly IEncryptionConstants EncryptionConstants;

        /// <summary>
        /// Initializes static members of the <see cref="HtmlPackagePathUtility" /> class.
        /// </summary>
        static HtmlPackagePathUtility()
        {
            // Any first use of this class constructs EncryptionConstants. That reads the
            // app.config and may write to it.
            fileData = new Dictionary<string, MemoryStream>();
            EncryptionConstants = new EncryptionConstants(DataBaseQueries.GetInstance());
        }

        /// <summary>
        /// Determines if the selected tool is an HTML Package
        /// </summary>
        /// <param name="data">The task data</param>
        /// <returns>Whether the selected tool is an HTML package</returns>
        public static bool IsSelectedToolHtmlPackage(string data)
        {
            string zipSize = null;
            XmlDocument xmlDocTaskData = new XmlDocument();
            xmlDocTaskData.LoadXml(data);
            // The input must contain a Client-Initial-Run-Simulator-Tasks root with a Tasks child.
            // Each task needs Tool-Status and Payload-Type children.
            var selectedToolXpath = xmlDocTaskData.SelectSingleNode("Client-Initial-Run-Simulator-Tasks").SelectSingleNode("Tasks");

            if (selectedToolXpath.ChildNodes.Count != 0)
            {
                IEnumerable<string> generatedToolsXpath = selectedToolXpath.ChildNodes.Cast<XmlNode>().Where(a => a.SelectSingleNode("Tool-Status").InnerText == "SELECTED").Select(a => a.SelectSingleNode("Payload-Type").InnerText);
                // Only the first task whose Tool-Status is exactly "SELECTED" is considered. No
                // match yields null.
                zipSize = generatedToolsXpath.FirstOrDefault();
            }
            else
            {
                zipSize = string.Empty;
            }

            if (!string.IsNullOrEmpty(zipSize))
            {
                // This is a case-sensitive substring test, so any payload type containing
                // "ZipPackage" counts.
                return zipSize.Contains("ZipPackage");
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Copies a file directory
        /// </summary>
        /// <param name="sourceDir">The source of the file directory</param> <param name="destinationDir">File Destination</param>
        /// <param name="recursive">Determines if it copies sub directories</param> <param name="overwrite">Decides if it overwrites the destination directory</param>
        public static void CopyDirectory(string sourceDir, string destinationDir, bool recursive, bool overwrite)
        {
            // Get information about the source directory
            var dir = new DirectoryInfo(sourceDir);

            // Check if the source directory exists
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory not found: " + dir.FullName);
            }

            // The subdirectory list is taken before the destination is created. A destination
            // inside the source is therefore not copied into itself.
            DirectoryInfo[] dirs = dir.GetDirectories();

            // Create the destination directory
            Directory.CreateDirectory(destinationDir);

            // Get the files in the source directory and copy to the destination directory
            var sourceFiles = dir.GetFiles();
            for (int file = 0; file < sourceFiles.Length; file++)
            {
                var individualSourceFile = sourceFiles[file];
                string temporaryPath = Path.Combine(destinationDir, individualSourceFile.Name);
                // When overwrite is false, an existing file at the destination makes CopyTo throw.
                individualSourceFile.CopyTo(temporaryPath, overwrite);
            }

            // If recursive and copying subdirectories, recursively call this method
            if (!recursive)
            {
                return;
            }

            for (int ctr = 0; ctr < dirs.Length; ctr++)
            {
                var dirIndividualInDirs = dirs[ctr];
                string temporaryPath = Path.Combine(destinationDir, dirIndividualInDirs.Name);
                // Nested levels are always copied recursively, and the caller's overwrite choice
                // is passed through.
                CopyDirectory(dirIndividualInDirs.FullName, temporaryPath, true, overwrite);
            }
        }
    }
}
