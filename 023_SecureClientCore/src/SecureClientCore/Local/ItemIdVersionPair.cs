/*
 * Holds an item id and version whose equality ignores the case of the id, so that hash-based sets
 * treat differing capitalisation as the same item.
 */
using System;

namespace SecureClientCore.Local
{
    public class ItemIdVersionPair
    {
        public string Id { get; private set; }
        public int Version { get; private set; }

        public ItemIdVersionPair(string id, int version)
        {
            Id = id;
            Version = version;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) 
                return false;
            // Requiring an exact type match means an instance of a derived class never equals a
            // base instance.
            if (GetType() != obj.GetType()) 
                return false;
            var other = (ItemIdVersionPair) obj;
            return Version == other.Version && Id.Equals(other.Id, StringComparison.OrdinalIgnoreCase);
        }

        public bool Equals(ItemIdVersionPair other)
        {
            if (ReferenceEquals(null, other)) 
                return false;
            return Version == other.Version && Id.Equals(other.Id, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Upper-casing the id before hashing keeps the hash consistent with
                // case-insensitive Equals, so "abc" and "ABC" land in the same bucket.
                int hashCode = Id != null ? Id.ToUpperInvariant().GetHashCode() : 0;
                // Overflow from the multiply wraps instead of throwing because of the enclosing
                // unchecked block.
                hashCode = (hashCode * 397) ^ Version.GetHashCode();
                return hashCode;
            }
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Id:{0},Ver:{1}", Id, Version);
        }
    }
}
