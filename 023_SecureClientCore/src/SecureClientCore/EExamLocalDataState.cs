using SecureClientCore.Utility;

namespace SecureClientCore
{
    #region Enums

    /// <summary>
    /// The LocalData State
    /// </summary>
    public enum EExamLocalDataState
    {
        /// <summary>
        /// There is no local data
        /// </summary>
        NoLocalData,

        /// <summary>
        /// There is advanced state data
        /// </summary>
        AdvancedData,

        /// <summary>
        /// There is local cached data..
        /// </summary>
        CachedData,
    }

    #endregion
}
