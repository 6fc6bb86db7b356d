/*
 * Contract for sync data: suffixes, users held per suffix, and centre sync rows joining a centre,
 * an enabled value, a suffix id and a user id.
 */
using System.Data;
using SecureClientCore.Sync.ConfigObjects;

namespace SecureClientCore.Data
{
    public interface ISyncData
    {
        /// <summary>
        /// Settable, so the configuration object can be swapped after construction.
        /// </summary>
        ISyncDataConfiguration SyncConfigurations { get; set; }

        int GetUser(string suffix, string userName);

        int GetSuffixId(string suffix);

        bool UserExists(string suffix, string userName);

        int InsertUser(string suffix, string userName, string password);

        bool UpdateUser(string suffix, string userName, string password);

        int InsertSuffix(string suffix);

        /// <summary>
        /// enabled is an int here, not a bool, so callers pick the number.
        /// </summary>
        int InsertSync(int centreId, int enabled, int suffixId, int userId);

        int UpdateSync(int syncId, int centreId, int enabled, int suffixId, int userId);

        void WipeAllSyncTables();

        DataTable GetAllSuffixes();

        DataTable GetCentreSyncInfoFromId(int id);

        DataTable GetSyncIdsFromSuffixId(int suffixId);

        DataTable GetUserFromUserId(int userId);
    }
}
