using System;
using System.Security;
using Windows.ApplicationModel.DataTransfer;
using SecureClientCore.Logging;

namespace SecureClient.UWPDesktop
{
	public class ClipboardSyncDevicesChecker
	{
		/// <summary>
		/// Both checks always run, and either one on means enabled. A check that throws counts as
		/// off, so the other alone decides.
		/// </summary>
		public bool IsEnabled()
		{
			bool historyEnabled = IsHistoryEnabled();
			bool roamingEnabled = IsRoamingEnabled();

			return historyEnabled || roamingEnabled;
		}

		private static bool IsHistoryEnabled()
		{
			bool historyEnabled = false;
			try
			{
				historyEnabled = Clipboard.IsHistoryEnabled();
			}
			catch (Exception ex)
			{
				Logger.GetInstance().LogException(ex, nameof(ClipboardSyncDevicesChecker), nameof(IsHistoryEnabled));
				historyEnabled = false; //Assume false if this method fails. False only works if IsRoamingEnabled is also false
			}
			return historyEnabled;
		}

		private static bool IsRoamingEnabled()
		{
			bool roamingEnabled = false;
			try
			{
				roamingEnabled = Clipboard.IsRoamingEnabled();
			}
			catch (Exception ex)
			{
				Logger.GetInstance().LogException(ex, nameof(ClipboardSyncDevicesChecker), nameof(IsRoamingEnabled));
				roamingEnabled = false; //Assume false if this method fails. False only works if IsHistoryEnabled is also false
			}
			return roamingEnabled;
		}
	}
}
