using System;

namespace Surpass.Common.Hashing
{
    public interface IResumeCodeHashGenerator
    {
        string GenerateHash(string pin, DateTime scheduledDate);
    }
}
