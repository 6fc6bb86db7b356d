/*
 * Contract for admin console users, keyed by suffix and user name: login, checking cached
 * credentials, and saving or deleting a stored user.
 */
using SecureClient.AdminConsole.Models;
using SecureClient.AdminConsole.Responses;

using System.Security;

namespace SecureClient.AdminConsole.Interfaces
{
	public interface IAdminConsoleUserService
	{
		/// <summary>
		/// Passwords arrive as SecureString, and the proxy URL is null when the caller leaves it
		/// out.
		/// </summary>
		LoginResult Login(string suffix, string userName, SecureString securePsw, string proxyUrl = null);
		bool ValidateCredentialMatch(UserCredentialCache userCredentialCache);
		void DeleteUser(string suffix, string userName);
		void SaveUser(string suffix, string userName, SecureString securePsw);
	}
}
