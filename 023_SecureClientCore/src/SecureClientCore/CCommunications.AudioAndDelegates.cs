/*
 * Audio-capture and local comms bridge members of CCommunications. Uploads and downloads go
 * through m_documentsService, and each reply is wrapped by m_helper.BuildSuccessfulResult and then
 * buildReturnData under an operation label. The region also declares the delegate types used for
 * bridge callbacks.
 */
using SecureClientCore.Enums;
using SecureClientCore.Model;
using SecureClientCore.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SecureClientString = SecureClientCore.Properties.Resources;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        /// <summary>
        /// Static and public, so one factory is shared by every instance and can be swapped by
        /// assigning a different IConstantsFactory.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        #region Audio Capture Methods

        /// <summary>
        /// Uploads candidate audio attempt
        /// </summary>
        public string UploadCandidateAudio(int documentId, string itemId, int examSessionId, List<AudioChunk> audioChunks, bool saveAllAttempts = false)
        {
            // The service returns the number of attempts it saved, and saveAllAttempts is passed
            // through unchanged.
            int count = m_documentsService.SaveAudioChunks(documentId, $"{itemId}", examSessionId, audioChunks, saveAllAttempts);

            // The saved count is placed into the resource format string, so a count of 3 fills its
            // placeholder with "3".
            var message = string.Format(SecureClientString.TotalNumberOfAttemptsUploaded, count);
            return buildReturnData(m_helper.BuildSuccessfulResult(message), $"Upload Candidate Audio");
        }

        public string DownloadAudio(int documentId, string itemId, int examSessionId)
        {
            string[] downloadedAudiosPath = m_documentsService.DownloadAudio(documentId);

            // Each path is followed by a comma, including the last one, so ["a.wav","b.wav"] gives
            // "a.wav,b.wav,". A null or empty result gives an empty string.
            string downloadedAudiosAsString = (downloadedAudiosPath == null || downloadedAudiosPath.Length == 0) ? string.Empty : string.Concat(downloadedAudiosPath.Select(x => $"{x},"));

            return buildReturnData(m_helper.BuildSuccessfulResult(downloadedAudiosAsString), $"DownloadAudio");
        }

        private void WriteByteArrayToFile(byte[] fileData)
        {
            // The target path comes from m_fileDialog.FileName, so that name must already be set
            // before this is called.
            FileInfo file = new FileInfo(m_fileDialog.FileName);

            // The bytes are written only when the file does not exist or is not locked for
            // writing; an existing locked file is left unchanged.
            if (!file.Exists || !file.IsFileLockedForWrite())
            {
                File.WriteAllBytes(m_fileDialog.FileName, fileData);
            }
        }

        #endregion Audio Capture Methods

        #region Local Comms Bridge Methods

        private delegate void doToggleAutoSync(bool state);

        public delegate void MyEventHandler(string foo);

        public delegate void LaunchAudioSettingsEventHandler(string request);

        public delegate void RequestSecureClientScoreReportWindowDelegate(bool isTopMost, string wrapperUrl, string reportUrl);

        /// <summary>
        /// Submits current exam
        /// </summary>
        private delegate void OnSubmitExam(string token, string hash, int examInstanceId);

        public delegate void SetUpExamForResilienceMode(string username, string candidateDetails, string keyCode, int examInstanceIdInt, string confirmCandDetailsReturn);

        #endregion Local Comms Bridge Methods
    }
}
