/*
 * Groups viewer flags, localisation text, colour preferences and file entries into one data
 * contract with no XML namespace. Elements are written in the numbered order. The first five must
 * be present when deserializing, while a missing colour element or source-material flag is left
 * null or false.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SecureClientCore.ExternalToolData
{
    [DataContract(Name = "pdfViewerData", Namespace = "")]
    public class PdfViewerData
    {
        [DataMember(Name = "autoLaunched", IsRequired = true, Order = 0)]
        public bool AutoLaunched { get; set; }

        [DataMember(Name = "autoLaunchContent", IsRequired = true, Order = 1)]
        public bool AutoLaunchContent { get; set; }

        [DataMember(Name = "searchEnabled", IsRequired = true, Order = 2)]
        public bool SearchEnabled { get; set; }

        [DataMember(Name = "localisation", IsRequired = true, Order = 3)]
        public Localisation Localisation { get; set; }

        /// <summary>
        /// Entries may hold child entries, so this forms a tree rather than a flat list.
        /// </summary>
        [DataMember(Name = "files", IsRequired = true, Order = 4)]
        public List<ExternalToolFile> Files { get; set; }

        [DataMember(Name = "colourPreferences", IsRequired = false, Order = 5)]
        public ColourPreferences ColourPreferences { get; set; }

        [DataMember(Name = "sourceMaterialBrowserNavigationShown", IsRequired = false, Order = 6)]
        public bool SourceMaterialBrowserNavigationShown { get; set; }

        [DataMember(Name = "isSourceMaterialCloseEnabled", IsRequired = false, Order = 7)]
        public bool IsSourceMaterialCloseEnabled { get; set; }
    }
}
