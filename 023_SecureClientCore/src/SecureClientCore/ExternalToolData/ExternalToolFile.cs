/*
 * Describes one file entry, which may nest child entries, with fixed element names and order for
 * serialization. It adds helpers for sorting by Order, checking selection and finding a lowercase
 * extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;

namespace SecureClientCore.ExternalToolData
{
    [DataContract(Name = "file", Namespace = "")]
    public class ExternalToolFile : IComparable<ExternalToolFile>
    {
        [DataMember(Name = "name", IsRequired = true, Order = 0)]
        public string Label { get; set; }

        [DataMember(Name = "path", IsRequired = true, Order = 1)]
        public Uri PathUri { get; set; }

        [DataMember(Name = "toolName", IsRequired = true, Order = 2)]
        public string FileName { get; set; }

        [DataMember(Name = "order", IsRequired = true, Order = 3)]
        public int? Order { get; set; }

        [DataMember(Name = "selected", IsRequired = true, Order = 4)]
        public bool? Selected { get; set; }

        [DataMember(Name = "groupName", IsRequired = false, Order = 5)]
        public string GroupName { get; set; }

        [DataMember(Name = "children", IsRequired = false, Order = 6)]
        public List<ExternalToolFile> Children { get; set; }

        /// <summary>
        /// Sorts by Order, with null counted as -1. For example, null against 0 gives -1, 2 against
        /// 2 gives 0, and 3 against 1 falls through to 1.
        /// </summary>
        public int CompareTo(ExternalToolFile other)
        {
            if ((Order ?? -1) < (other.Order ?? -1))
            {
                return -1;
            }

            // This is reached only when Order is not below other's, so it holds just for equal
            // values.
            if ((other.Order ?? -1) >= (Order ?? -1))
            {
                return 0;
            }

            return 1;
        }

        public bool IsSelfOrAnyChildSelected()
        {
            // Only direct children are checked, so a selected grandchild does not count. Null
            // children are skipped.
            return Selected == true 
                || Children?.Any(a => a != null && a.Selected == true) == true;
        }

        public string GetExternalToolFileExtention()
        {
            var ext = Path.GetExtension(FileName);
            // A FileName without an extension gives an empty string, so the first child with a
            // non-blank FileName supplies the extension instead. For example, "Notes.PDF" ends as
            // ".pdf".
            if (string.IsNullOrWhiteSpace(ext) && Children != null)
            {
                ext = Children
                    .Where(a => a != null && !string.IsNullOrWhiteSpace(a.FileName))
                    .Select(a => Path.GetExtension(a.FileName))
                    .FirstOrDefault();
            }

            if (ext == null)
            {
                return null;
            }

            return ext.ToLowerInvariant();
        }
    }
}
