using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace SecureClientCore.ExternalToolData
{
    /// <summary>
    /// Container for an external tool file.
    /// </summary>
    [DataContract(Name = "file", Namespace = "")]
    public class ExternalToolFile : IComparable<ExternalToolFile>
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the file label.
        /// </summary>
        [DataMember(Name = "name", IsRequired = true, Order = 0)]
        public System.String Label { get; set; }

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        [DataMember(Name = "path", IsRequired = true, Order = 1)]
        public Uri PathUri { get; set; }

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        [DataMember(Name = "toolName", IsRequired = true, Order = 2)]
        public System.String FileName { get; set; }

        /// <summary>
        /// Gets or sets the order weighting of the file.
        /// </summary>
        [DataMember(Name = "order", IsRequired = true, Order = 3)]
        public Nullable<int> Order { get; set; }

        /// <summary>
        /// Gets or sets whether the file is selected.
        /// </summary>
        [DataMember(Name = "selected", IsRequired = true, Order = 4)]
        public Nullable<bool> Selected { get; set; }

        /// <summary>
        /// Gets or sets the tool's group name 
        /// </summary>
        [DataMember(Name = "groupName", IsRequired = false, Order = 5)]
        public System.String GroupName { get; set; }

        /// <summary>
        /// Gets or sets the children
        /// </summary>
        [DataMember(Name = "children", IsRequired = false, Order = 6)]
        public List<ExternalToolFile> Children { get; set; }

        #endregion

        /// <summary>
        /// Compares this external tool file against another one.
        /// </summary>
        /// <param name="other"> The comparison subject. </param>
        /// <returns> 
        /// -1 if the subject should be sorted before the external tool file
        /// 0 if the subject is to remain at the current sort position. 
        /// 1 if the subject should be sorted after the external tool file.
        /// </returns>
        public int CompareTo(ExternalToolFile other)
        {
            // A null Order counts as -1, so files without an order sort before any file with Order
            // 0 or more. For example, Order 2 against null returns 1. other must not be null.
            if ((Order ?? -1) >= (other.Order ?? -1))
            {
                // Here the orders are equal or this one is greater. Only a strictly greater order
                // returns 1, so equal orders return 0.
                if ((other.Order ?? -1) < (Order ?? -1))
                    return 1;
                else
                    return 0;
            }

            return -1;
        }

        /// <summary>
        /// Checks all children to see whether a child has been selected.
        /// </summary>
        public bool IsSelfOrAnyChildSelected()
        {
            // A null Selected counts as not selected.
            if (Selected == true)
            {
                return true;
            }
            if (Children == null || !Children.Any())
            {
                return false;
            }

            // Walks the whole subtree and stops at the first selected descendant.
            return Children.Any(child => child.IsSelfOrAnyChildSelected());
        }

        /// <summary>
        /// Retrieve the externalToolFileExtention from a filename or label
        /// </summary>
        /// <returns>An externalToolFileExtention</returns>
        public string GetExternalToolFileExtention()
        {
            // The extension keeps its dot. A null FileName gives null and a name without an
            // extension gives an empty string.
            string fileExtention = Path.GetExtension(this.FileName);

            if (!string.IsNullOrWhiteSpace(fileExtention))
            {
                return fileExtention.ToLowerInvariant();
            }

            if (Children != null)
            {
                // Only the first child with a non-blank FileName is used. If that name has no
                // extension the result is empty and later children are not tried.
                fileExtention = Children.Where(a => a != null && string.IsNullOrWhiteSpace(a.FileName) == false)
                    .Select(a => Path.GetExtension(a.FileName))
                    .FirstOrDefault();
            }

            // Lowercased, so "Doc.PDF" gives ".pdf". The result is null only when FileName is null
            // and there are no children.
            return fileExtention?.ToLowerInvariant();
        }
    }
}
