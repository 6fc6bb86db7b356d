namespace SecureClient.UWPDesktop
{
    using SecureClientCore.Logging;

    /// <summary>
    /// Определяет состояние синхранизации между устройствами.
    /// </summary>
    public class ClipboardSyncDevicesChecker
    {
        /// <summary>
        /// Включена ли синхронизация.
        /// </summary>
        public bool IsEnabled()
        {
            // Both checks run before being combined, so a failure in either one is logged even
            // when the other already returns true.
            var isHistoryEnabled = IsHistoryEnabled();
            var isRoamingEnabled = IsRoamingEnabled();

            // Clipboard history alone or cross-device roaming alone is enough to count as enabled.
            return isHistoryEnabled || isRoamingEnabled;
        }

        /// <summary>
        /// Определяет, включен ли журнал для буфера обмена.
        /// </summary>
        private static bool IsHistoryEnabled()
        {
            bool result = false;
            try
            {
                // Any exception from the platform call is logged and read as disabled, so a failed
                // check never reports it as on.
                result = Windows.ApplicationModel.DataTransfer.Clipboard.IsHistoryEnabled();
            }
            catch (System.Exception ex)
            {
                Logger.GetInstance().LogException(ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Определяет, синхронизируется ли буфер обмена между устройствами.
        /// </summary>
        private static bool IsRoamingEnabled()
        {
            bool result = false;
            try
            {
                // As with history, a failure here is logged and counts as roaming off.
                result = Windows.ApplicationModel.DataTransfer.Clipboard.IsRoamingEnabled();
            }
            catch (System.Exception ex)
            {
                Logger.GetInstance().LogException(ex);
                result = false;
            }

            return result;
        }
    }
}
