namespace SecureClientCore.Handshake
{
	/// <summary>
	/// Calculate challenge response for SAFE login protocol
	/// </summary>
	public interface IHandshakeHasher
	{
		/// <summary>
		/// Compute response for supplied challenge
		/// </summary>
		/// <param name="challenge">Challenge</param>
		/// <param name="key">Source key</param>
        /// <param name="salt">Random generated salt</param>
		string ComputeResponse(string challenge, string key, string salt);
	}
}
