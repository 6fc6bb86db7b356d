/*
 * Exposes the battery test session's current keycode through a shared service that passes each
 * read, upsert and delete straight to an IData store, by default the one from
 * DataBaseQueries.GetInstance().
 */
using System.Data.SQLite;
using System.Reflection.Emit;

namespace SecureClientCore.Data.Services.MultipleKeycodes {

    public class MultipleKeycodeService : IMultipleKeycodeService {

        /// <summary>
        /// Filled lazily by GetInstance, never by the public constructor.
        /// </summary>
        private static IMultipleKeycodeService _instance;

        private readonly IData _data;

        /// <summary>
        /// Accepts any IData, so callers can build an instance apart from the singleton.
        /// </summary>
        public MultipleKeycodeService( IData data ) {
            _data = data;
        }

        public static IMultipleKeycodeService GetInstance() {

            //---standard code for a singleton
            var instance = _instance;
            // Only the first call creates the instance; later calls reuse it.
            if ( instance == null ) {
                instance = new MultipleKeycodeService( DataBaseQueries.GetInstance() );
                _instance = instance;
            }

            return instance;
        }

        public string GetBatteryTestSessionCurrentKeycode() {
            return _data.GetBatteryTestSessionCurrentKeycode();
        }

        public void UpdateOrInsertBatteryTestSessionCurrentKeycode( string currentKeycode ) {
            _data.UpdateOrInsertBatteryTestSessionCurrentKeycode( currentKeycode );
        }

        public void DeleteBatteryTestSessionCurrentKeycode() {
            _data.DeleteBatteryTestSessionCurrentKeycode();
        }

    }

}
