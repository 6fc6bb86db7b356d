/*
 * Passes battery test session keycode reads, upserts and deletes straight to an IData store. A
 * lazily created shared instance is backed by DataBaseQueries.GetInstance().
 */
namespace SecureClientCore.Data.Services.MultipleKeycodes
{
	public class MultipleKeycodeService : IMultipleKeycodeService
	{
		private static IMultipleKeycodeService _instance;

		private readonly IData _data;
		
		public MultipleKeycodeService(IData data)
		{
			_data = data;
		}

		public static IMultipleKeycodeService GetInstance()
		{
			// The first call creates the shared instance and later calls return it. The public
			// constructor can still take another IData.
			return _instance ?? (_instance = new MultipleKeycodeService(DataBaseQueries.GetInstance()));
		}

        public string GetBatteryTestSessionCurrentKeycode()
		{
			return _data.GetBatteryTestSessionCurrentKeycode();
		}

		public void UpdateOrInsertBatteryTestSessionCurrentKeycode(string currentKeycode)
		{
			_data.UpdateOrInsertBatteryTestSessionCurrentKeycode(currentKeycode);
		}

		public void DeleteBatteryTestSessionCurrentKeycode()
		{
			_data.DeleteBatteryTestSessionCurrentKeycode();
		}
	}
}
