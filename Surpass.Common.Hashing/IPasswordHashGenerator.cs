namespace Surpass.Common.Hashing
{
    public interface IPasswordHashGenerator
    {
        string GeneratePasswordHash(string passwordToHash);

        bool VerifyPassword(string passwordToHash, string hashToCompare);
    }
}
