/*
 * Groups a folder name with a list of file names as one resource.
 */
namespace SecureClientCore.CDNResources
{
    using System.Collections.Generic;

    public class CdnResource
    {
        public string FolderName { get; set; }

        public List<string> FileNames { get; set; }
    }
}
