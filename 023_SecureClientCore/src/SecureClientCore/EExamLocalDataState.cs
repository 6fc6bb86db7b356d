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

        /// <summary>
        /// No local data: the exam is delivered as new.
        /// </summary>
        New_Delivery = NoLocalData,

        /// <summary>
        /// The exam was downloaded in advance and is primed.
        /// </summary>
        Exam_Is_Primed = AdvancedData,

        /// <summary>
        /// Data left from an earlier delivery.
        /// </summary>
        Residual_Data = CachedData,
    }

    #endregion
}
