/*
 * Authentication kinds; Username aliases Online, so both have the value 0 and compare equal.
 */
namespace SecureClient.AdminConsole.Responses
{
	public enum AuthenticationType
    {
		Online,
		Offline,
		Username = Online
	}
}
