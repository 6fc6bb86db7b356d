/*
 * Reports whether the process runs inside a remote desktop session, unless an app setting turns
 * the check off.
 */
using System.Configuration;
using System;
using System.Windows.Forms;
using SecureClientCore.Utility;

namespace SecureClient.Common
{
    public static class RemoteDesktopChecker
    {
        private static readonly IConstantsFactory ConstantsFactory = new CConstantsFactory();

        public static bool IsRemoteDesktopRunning()
        {
            string val = ConfigurationManager.AppSettings[ConstantsFactory.GetConstants().VIRTUALISATION_SETTING_APP_SETTING];
            // An absent setting or an exact, case-sensitive match enables the check; any other
            // value makes the method return false.
            if (val == null || val.Equals(ConstantsFactory.GetConstants().VIRTUALISATION_SETTING_SECURE_STRING, StringComparison.Ordinal))
            {
                return SystemInformation.TerminalServerSession;
            }

            return false;
        }
    }
}
