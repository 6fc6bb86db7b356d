/*
 * Decides whether screen capture is allowed by reading one app setting, whose key comes from the
 * constants factory, and comparing it with a fixed database constant.
 */
using System;
using System.Configuration;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.Utility
{
    public interface IEnableScreenCapturingHelper
    {
        bool CanCaptureScreen();
    }

    public class EnableScreenCapturingHelper : IEnableScreenCapturingHelper
    {
        private static readonly IConstantsFactory ConstantsFactory = new CConstantsFactory();

        public bool CanCaptureScreen()
        {
            var enableScreenApp = ConfigurationManager.AppSettings[
                ConstantsFactory.GetConstants().ENABLE_SCREEN_CAPTURING_APP_SETTING];
            // A missing setting returns false, and a present one must equal the constant ignoring
            // case, so any other value also returns false.
            if (enableScreenApp != null)
            {
                return enableScreenApp.Equals(SecureClientCore.Data.DataBase.ENABLE_SCREEN_CAPTURING_SECURE_STRING,
                    StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }
    }
}
