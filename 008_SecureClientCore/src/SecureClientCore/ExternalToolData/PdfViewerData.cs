using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SecureClientCore.ExternalToolData
{
    /// <summary>
    /// Container for Pdf Viewer data.
    /// </summary>
    [DataContract(Name = "pdfViewerData", Namespace = "")]
    public class PdfViewerData
    {
        /// <summary>
        /// Gets or sets whether the user should be able to cycle through different Pdf files.
        /// </summary>
        [DataMember(Name = "autoLaunched", IsRequired = true, Order = 0)]
        public bool AutoLaunched { get; set; }

        /// <summary>
        /// Gets or sets whether the user should be automatically shown a content file.
        /// </summary>
        [DataMember(Name = "autoLaunchContent", IsRequired = true, Order = 1)]
        public bool AutoLaunchContent { get; set; }

        /// <summary>
        /// Gets or sets whether the user should be able to search the pdf.
        /// </summary>
        [DataMember(Name = "searchEnabled", IsRequired = true, Order = 2)]
        public bool SearchEnabled { get; set; }

        /// <summary>
        /// Gets or sets the localisation data.
        /// </summary>
        [DataMember(Name = "localisation", IsRequired = true, Order = 3)]
        public Localisation Localisation { get; set; }

        /// <summary>
        /// Gets or sets the name of the pdf content file, as well as the pdf content files' path.
        /// </summary>
        [DataMember(Name = "files", IsRequired = true, Order = 4)]
        public List<ExternalToolFile> Files { get; set; }

       /// <summary>
       /// Gets or sets the colour preferences.
       /// </summary>
        [DataMember(Name = "colourPreferences", IsRequired = false, Order = 5)]
        public ColourPreferences ColourPreferences { get; set; }

        /// <summary>
        /// Gets or sets the flag to determine the Source Material browser navigation is shown.
        /// </summary>
        [DataMember(Name = "sourceMaterialBrowserNavigationShown", IsRequired = false, Order = 6)]
        public bool SourceMaterialBrowserNavigationShown { get; set; }

        /// <summary>
        /// Gets or sets the flag to determine the Source Material close box is shown.
        /// </summary>
        [DataMember(Name = "isSourceMaterialCloseEnabled", IsRequired = false, Order = 7)]
        public bool IsSourceMaterialCloseEnabled { get; set; }
    }
}
