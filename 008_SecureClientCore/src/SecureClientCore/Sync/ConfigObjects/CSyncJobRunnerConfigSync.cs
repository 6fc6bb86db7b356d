/*
 * Describes one sync entry with its credentials and suffix, compares two entries field by field,
 * and writes a short XML element for an entry.
 */
namespace SecureClientCore.Sync.ConfigObjects
{
    public class CSyncJobRunnerConfigSync
    {
        public int Id { get; set; }

        public bool Enabled { get; set; }

        public int CentreId { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public int SuffixId { get; set; }

        public string Suffix { get; set; }

        /// <summary>
        /// All eight properties must match, strings by value; a null argument throws.
        /// </summary>
        public bool IsSame(CSyncJobRunnerConfigSync another)
        {
            if (Enabled != another.Enabled) return false;
            if (Id != another.Id) return false;
            if (CentreId != another.CentreId) return false;
            if (UserId != another.UserId) return false;
            if (UserName != another.UserName) return false;
            if (Password != another.Password) return false;
            if (SuffixId != another.SuffixId) return false;
            if (Suffix != another.Suffix) return false;
            return true;
        }

        public string Serialise()
        {
            // UserName, Password and Suffix are left out and Enabled becomes 1 or 0; e.g. Id 5,
            // CentreId 2, enabled, SuffixId 3, UserId 7 gives <sync id="5" centreId="2"
            // enabled="1" suffixId="3" userId="7"/>.
            return "<sync id=\"" + Id + "\" centreId=\"" + CentreId + "\" enabled=\"" + (Enabled ? 1 : 0) + "\" suffixId=\"" + SuffixId + "\" userId=\"" + UserId + "\"/>";
        }
    }
}
