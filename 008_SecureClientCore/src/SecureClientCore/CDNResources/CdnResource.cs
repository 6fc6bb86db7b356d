/*
 * Pairs one folder name with a list of file names.
 */
using System.Collections.Generic;

namespace SecureClientCore.CDNResources
{
    public class CdnResource
    {
        public string FolderName { get; set; }
        public List<string> FileNames { get; set; }
    }
}
