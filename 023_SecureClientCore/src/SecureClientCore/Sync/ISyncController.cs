using System;
using System.Data;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Sync.JobRunner;

namespace SecureClientCore.Sync
{
    /// <summary>
    /// GetCentreSyncInfoFromId is overloaded on argument type: an int id returns a
    /// CSyncJobRunnerConfigSync, while a string suffix returns a DataTable. A numeric id held in a
    /// string, such as "5", binds to the suffix overload, so convert it to int first.
    /// </summary>
    public interface ISyncController
    {
        /// <summary>
        /// Event raised after any internal state change.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// Stop and start.
        /// </summary>
        /// <param name="jobRunner">The SyncJobRunner that should be used.</param>
        void StartRunner(ISyncJobRunner jobRunner);

        /// <summary>
        /// Overload with no runner argument; the overload above takes the job runner explicitly.
        /// </summary>
        void StartRunner();

        /// <summary>
        /// Creates a SyncControllerInfoObject object for display in SyncAttendee.
        /// </summary>
        CSyncControllerInfoObject GetSecureClientInfoObject();

        /// <summary>
        /// Switch auto sync on or off.
        /// </summary>
        /// <returns>true if auto sync enabled</returns>
        bool ToggleAutoSync(bool isEnabled);

        /// <summary>
        /// Validates the user.
        /// </summary>
        /// <param name="suffix">The suffix to connect to.</param>
        /// <param name="userName">The username of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <returns>Returns the user Id if Successful. 0 - user name or password is incorrect. -1 - account is locked. -1 - user name cannot be null.</returns>
        int ValidateUser(string suffix, string userName, string password);

        /// <summary>
        /// Gets the centre sync info
        /// </summary>
        /// <param name="id">The unique Id of the centre sync</param>
        /// <returns>Returns the data when successful</returns>
        CSyncJobRunnerConfigSync GetCentreSyncInfoFromId(int id);

        /// <summary>
        /// Gets the centre sync info
        /// </summary>
        /// <param name="suffix">The suffix to connect to.</param>
        /// <returns>Returns a table containing the form fields for the AddCentreForm</returns>
        DataTable GetCentreSyncInfoFromId(string suffix);

        /// <summary>
        /// Validates the centre code
        /// </summary>
        /// <param name="suffix">The suffix to connect to.</param>
        /// <param name="centreCode">The centre code</param>
        /// <param name="userId">The userId who is attempting to add it centres</param>
        /// <returns>returns the location Id</returns>
        string ValidateCentreCode(string suffix, string centreCode, int userId);

        /// <summary>
        /// Validates the centre Id
        /// </summary>
        /// <param name="suffix">The suffix to connect to.</param>
        /// <param name="centreId">The centre id</param>
        /// <param name="userId">The userId who is attempting to add it centres</param>
        string ValidateCentreId(string suffix, int centreId, int userId);

        /// <summary>
        /// Saves new Sync for the centre.
        /// </summary>
        /// <param name="suffix">The suffix to connect to.</param>
        /// <param name="userId">The userId of the sync</param>
        /// <param name="centreId">The centreId of the sync</param>
        /// <param name="enabled">Whether the sync is enabled or not</param>
        /// <param name="syncId">specify to update an existing sync else -1</param>
        /// <returns>UserId: 0: Invalid username or password.  -1 : Account locked.  -2 : Password expired.
        /// CentreId 0: invalid centre details.  1: this centre is already added. 2.: Some error which isn't covered.
        /// -1: some error which isn't covered
        /// </returns>
        int SaveOrUpdateSync(string suffix, int userId, int centreId, bool enabled, int syncId = -1);

        /// <summary>
        /// A plain member, not IDisposable, so a using block cannot take an ISyncController; call
        /// it explicitly when done.
        /// </summary>
        void Dispose();
    }
}
