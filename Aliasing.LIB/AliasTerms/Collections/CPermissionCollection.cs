namespace Aliasing.LIB.AliasTerms.Collections
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml.Serialization;
    using Aliasing.LIB.AliasTerms.Model;

    /// <summary>
    /// Represents a collection of alias terms permissions
    /// </summary>
    public class CPermissionCollection
    {
        /// <summary>
        /// List of permissions
        /// </summary>
        private List<CPermission> m_permissions;

        /// <summary>
        /// Index keyed by permission id as text. Only AddPermission fills it, so GetPermissionById
        /// falls back to the list for permissions assigned through the Permissions setter or by
        /// deserialization.
        /// </summary>
        private Dictionary<string, CPermission> m_permissionDictionary;

        /// <summary>
        /// Initializes a new instance of the CPermissionCollection class.
        /// </summary>
        public CPermissionCollection()
        {
            this.m_permissions = new List<CPermission>();
            m_permissionDictionary = new Dictionary<string, CPermission>();
        }
        /// <summary>
        /// Gets or sets the permissions collection
        /// </summary>
        [XmlElement("permission")]
        public List<CPermission> Permissions
        {
            get { return this.m_permissions; }
            set { this.m_permissions = value; }
        }
        /// <summary>
        /// Add permission to the permissions collection
        /// </summary>
        /// <param name="permission">permission to add</param>
        public void AddPermission(CPermission permission)
        {
            if (null == permission)
            {
                throw new ArgumentNullException("permission");
            }

            // The list accepts duplicate ids, while the index keeps only the last one added for a
            // given id.
            m_permissions.Add(permission);

            // A null id throws from ContainsKey, and at that point the permission is already in
            // the list.
            if (m_permissionDictionary.ContainsKey(permission.id))
            {
                m_permissionDictionary[permission.id] = permission;
            }
            else
            {
                m_permissionDictionary.Add(permission.id, permission);
            }
        }
        /// <summary>
        /// Builds the key with the invariant culture, so id 7 looks up "7". An unknown id returns
        /// an empty string.
        /// </summary>
        public string GetPermissionById(int id)
        {
            string key = id.ToString(CultureInfo.InvariantCulture);
            if (m_permissionDictionary.ContainsKey(key))
            {
                return m_permissionDictionary[key].permission;
            }

            CPermission found = m_permissions.FindLast(p => p != null && p.id == key);
            return found == null ? string.Empty : found.permission;
        }
    }
}
