using SecureClientCore.Utility;

namespace SecureClientCore.Local
{
    /// <summary>
    /// Local exam states the sync jobs and the delivery checks look for. The local store numbers its own states:
    /// CLocalExam.SubmitExam stores 41 for an exam the candidate finished, which is held until it is uploaded.
    /// </summary>
    public static class ExamState
    {
        /// <summary>Downloaded and ready to deliver.</summary>
        public const int FIXED_MODE = (int)EExamStates.Exam_Ready;

        /// <summary>Being delivered to the candidate.</summary>
        public const int ENGINEERING_MODE = (int)EExamStates.Exam_Delivered_To_Candidate;

        /// <summary>Submitted locally, waiting for its upload.</summary>
        public const int INVIGILATION_ARCHIVED = 41;

        /// <summary>Its upload failed; the admin panel lists it.</summary>
        public const int FAILED_UPLOAD = (int)EExamStates.Exam_FailedUploadToServer;
    }

    /// <summary>
    /// The delivery platform stored with an exam (IData.SetExamDeliveryPlatform): the HTML resilience client or the
    /// foundation (web) client.
    /// </summary>
    public static class DeliveryModes
    {
        public const int Foundation = 0;
        public const int HtmlResilience = 1;
    }

    /// <summary>
    /// Result codes of the local result replies: XL is a result XML (success).
    /// </summary>
    internal enum EExamResultsTypes
    {
        XL = 0
    }

    /// <summary>
    /// Values the local exam rows hold.
    /// </summary>
    internal static class CDataInterface
    {
        /// <summary>
        /// The exam instance id of an exam the server never confirmed.
        /// </summary>
        public const string ERRONEOUS_ASSESSMENT_INSTANCE_ID = "-1";
    }
}
