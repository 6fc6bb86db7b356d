using System;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Three states are negative. Values 0, 17 and 21 have no name, so default(EExamStates) matches
    /// no member and Enum.IsDefined returns false for it.
    /// </summary>
    [Serializable]
    public enum EExamStates
    {
        Exam_FailedToUploadAsFailedUpload = -101,
        //This state is crucial for admin panel
        Exam_FailedUploadToServer = -100,
        Exam_CompletedOrVoidedAtServer = -99,
        //Network Failure Cases
        Exam_Scheduled_But_Not_Created = 1,
        Exam_Scheduled_But_Not_Downloaded = 2,
        //Upload to central but we will wait for the test start time
        Exam_Scheduled_But_Locked = 3,
        Exam_Ready = 4,
        Exam_Locked_For_Invigilator = 5,
        Exam_Delivered_To_Candidate = 6,
        Paused = 7,
        Exam_Offline = 8,
        Exam_Submitted = 9,
        Exam_Voided = 10,
        Exam_Marked = 11,
        Exam_Script_Verified = 12,
        Exam_Archived = 13,
        Exam_Locked_By_PIN = 14,
        Awaiting_Marking = 15,
        Awaiting_Verification = 16,
        Exam_Awaiting_Upload = 18,
        Awaiting_Paper_Response_Upload = 19,
        LocalScan_Requested = 20,
        RequiresCheckIn = 22,
        Submitted = Exam_Submitted,
        AwaitingReceiptOfResponses = Exam_Awaiting_Upload
    }
}
