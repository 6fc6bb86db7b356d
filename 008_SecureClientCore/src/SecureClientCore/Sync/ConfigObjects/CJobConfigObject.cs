/*
 * Carries a job delay range in seconds as a minimum and a maximum.
 */
namespace SecureClientCore.Sync.ConfigObjects
{
    public class CJobConfigObject : IJobConfigObject
    {
        public int JobDelayInSecondsMax { get; set; }

        public int JobDelayInSecondsMin { get; set; }
    }
}
