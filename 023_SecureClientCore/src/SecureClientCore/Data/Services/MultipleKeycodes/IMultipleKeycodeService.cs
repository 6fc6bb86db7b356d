/*
 * Reads, saves or removes the single current keycode of a battery test session.
 */
namespace SecureClientCore.Data.Services.MultipleKeycodes
{
    public interface IMultipleKeycodeService
    {
        string GetBatteryTestSessionCurrentKeycode();
        void UpdateOrInsertBatteryTestSessionCurrentKeycode(string currentKeycode);
        void DeleteBatteryTestSessionCurrentKeycode();
    }
}
