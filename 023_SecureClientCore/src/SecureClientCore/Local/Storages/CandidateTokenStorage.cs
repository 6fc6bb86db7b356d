
/*
 * Holds the candidate token in memory, starting as an empty string rather than null.
 */
namespace SecureClientCore.Local.Storages {
    public class CandidateTokenStorage : ICandidateTokenStorage {
        public string Token {
            get { return _token; }
            set { _token = value; }
        }

        private string _token = string.Empty;
    }
}
