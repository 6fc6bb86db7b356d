/*
 * Holds the string constant "ShowAdminConsole", which matches the ShowAdminConsole method name on
 * ICommunications.
 */
namespace SecureClientCore
{
    public static class CCommunicationsConstants
    {
        public const string SHOWADMINCONSOLE = "ShowAdminConsole";
    }
}
