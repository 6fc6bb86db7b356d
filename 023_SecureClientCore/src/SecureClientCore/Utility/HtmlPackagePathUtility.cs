/*
 * Checks a tool launcher XML response for one fixed default application, and copies directory
 * trees. IsSelectedToolHtmlPackage answers true only when no application ids are disabled and the
 * default tool's id contains a fixed id. CopyDirectory copies files one level at a time and
 * recurses into subfolders on request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using Ionic.Zlib;
using SecureClientCore.Data;

namespace SecureClientCore.Utility
{
    public class HtmlPackagePathUtility
    {
        private static readonly Dictionary<string, MemoryStream> fileData;
        private static readonly IEncryptionConstants EncryptionConstants;

        /// <summary>
        /// A static constructor runs before the first use of any static member, so calling either
        /// method first also runs DataBaseQueries.GetInstance().
        /// </summary>
        static HtmlPackagePathUtility()
        {
            EncryptionConstants = new EncryptionConstants(DataBaseQueries.GetInstance());
            fileData = new Dictionary<string, MemoryStream>();
        }

        public static bool IsSelectedToolHtmlPackage(string data)
        {
            var doc = new XmlDocument();
            doc.LoadXml(data);

            string idData;
            var node = doc.SelectSingleNode("ToolLauncherResponse")
                .SelectSingleNode("ShellAppLauncherResponseData");
            if (node.ChildNodes.Count == 0)
            {
                idData = string.Empty;
            }
            else
            {
                idData = node.ChildNodes[0].SelectSingleNode("DisabledApplicationIds").InnerText;
            }

            // Any disabled id text blocks the match: a first child with a non-empty
            // DisabledApplicationIds returns false even when the default tool would match.
            if (string.IsNullOrEmpty(idData))
            {
                // Takes the first child whose IsToolDefault text is exactly lowercase "true"; when
                // there is none, toolIdData is null and the method returns false.
                var toolIdData = (from a in node.ChildNodes.Cast<XmlNode>()
                                  where (a.SelectSingleNode("IsToolDefault").InnerText == "true")
                                  select a.SelectSingleNode("ApplicationId").InnerText).FirstOrDefault();

                return toolIdData != null && toolIdData.Contains("631628F9-DDCF-4B09-A263-2137641A3916");
            }

            return false;
        }

        public static void CopyDirectory(string sourceDir, string destinationDir, bool recursive,
            bool overwrite = false)
        {
            var dir = new DirectoryInfo(sourceDir);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist: " + dir.FullName);
            }

            // Subfolders are listed before the destination is created, so a new destination inside
            // the source is not copied into itself.
            var dirs = dir.GetDirectories();
            Directory.CreateDirectory(destinationDir);

            var files = dir.GetFiles();
            for (var i = 0; i < files.Length; i++)
            {
                var file = files[i];
                var temppath = Path.Combine(destinationDir, file.Name);
                // With overwrite false, an existing target file makes CopyTo throw and leaves the
                // copy half done.
                file.CopyTo(temppath, overwrite);
            }

            if (!recursive)
            {
                return;
            }

            foreach (var subdir in dirs)
            {
                var temppath = Path.Combine(destinationDir, subdir.Name);
                CopyDirectory(subdir.FullName, temppath, true, overwrite);
            }
        }
    }
}
