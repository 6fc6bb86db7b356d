/*
 * Contract that exposes two product version strings, a plain version and a full version.
 */
using SecureClient.AdminConsole.Models;

namespace SecureClient.AdminConsole.Interfaces
{
	public interface IAdminConsoleProductService
	{
		string GetProductVersion();
		string GetProductFullVersion();
	}
}
