/*
 * Carries an external tool's content files and display settings. The Url and ContentFileName
 * getters pick one file from Content: the first one marked Selected, or else the first one after
 * an in-place sort. Both return an empty string when Content is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SecureClientCore.ExternalToolData;
using SecureClientCore.Model.ExternalTool;

namespace SecureClientCore.Model
{
    public class ExternalToolModel : IToolData
    {
        public string Url
        {
            get
            {
                var selectedFile = Content.FirstOrDefault(a => a.Selected == true);

                // Sorting here reorders the Content list itself, so later readers of Content see
                // the sorted order. Both getters make the same choice, so Url and ContentFileName
                // describe the same file.
                if (selectedFile == null)
                {
                    Content.Sort();

                    selectedFile = Content.FirstOrDefault();
                }

                return selectedFile == null ? string.Empty : selectedFile.PathUri.ToString();
            }
        }

        public string ContentFileName
        {
            get
            {
                var selectedFile = Content.FirstOrDefault(a => a.Selected == true);

                if (selectedFile == null)
                {
                    Content.Sort();

                    selectedFile = Content.FirstOrDefault();
                }

                return selectedFile == null ? string.Empty : selectedFile.FileName;
            }
        }

        public ExternalToolStyle Style { get; set; }
        public List<ExternalToolFile> Content { get; private set; }
        public Localisation Localisation { get; set; }
        public bool AutoLaunched { get; set; }
        public bool AutoLaunchContent { get; set;}
        public bool SearchEnabled { get; set; }
        public bool SourceMaterialBrowserNavigationShown { get; set; }
        public bool IsSourceMaterialCloseEnabled { get; set; }

        public ExternalToolModel() : this(null)
        {
        }

        /// <summary>
        /// Copies the given files into a new list. Null leaves Content empty but never null, which
        /// the getters rely on.
        /// </summary>
        public ExternalToolModel(IEnumerable<ExternalToolFile> content)
        {
            Content = new List<ExternalToolFile>();

            if (content != null)
            {
                Content.AddRange(content);
            }
        }
    }
}
