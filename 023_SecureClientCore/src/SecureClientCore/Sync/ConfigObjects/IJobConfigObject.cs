/*
 * Minimum and maximum delay, in seconds, for a job.
 */
namespace SecureClientCore.Sync.ConfigObjects
{
    public interface IJobConfigObject
    {
        int JobDelayInSecondsMax { get; set; }
        int JobDelayInSecondsMin { get; set; }
    }
}
