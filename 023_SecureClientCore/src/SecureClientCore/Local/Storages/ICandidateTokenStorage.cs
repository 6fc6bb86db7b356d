/*
 * Stores one candidate token string that can be read and replaced.
 */
namespace SecureClientCore.Local.Storages
{
    public interface ICandidateTokenStorage
    {
        string Token { get; set; }
    }
}
