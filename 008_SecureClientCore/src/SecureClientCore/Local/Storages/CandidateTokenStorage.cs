namespace SecureClientCore.Local.Storages
{

    /// <summary>
    ///  represents storage of Candidate Token
    /// </summary>
    public class CandidateTokenStorage : SecureClientCore.Interfaces.ICandidateTokenStorage
    {
        /// <summary>
        /// Starts empty so readers get an empty string until a token is assigned.
        /// </summary>
        private string _token = string.Empty;
        /// <summary>
        /// Token allocation to local instance of token
        /// </summary>
        public string Token { get => _token; set => _token = value; }
    }
}
