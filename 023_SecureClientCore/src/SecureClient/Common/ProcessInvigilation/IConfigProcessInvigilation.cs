/*
 * Holds the process invigilation settings: an enable flag and an integer delay, both settable.
 */
namespace SecureClient.Common.ProcessInvigilation
{
	public interface IConfigProcessInvigilation
	{
		int ProcessInvigilationDelay { get; set; }
		bool ProcessInvigilationEnabled { get; set; }
	}
}
