/*
 * Builds a file-dialog filter string from a list of extensions, passes candidate audio uploads and
 * downloads to the documents service, and writes downloaded bytes to the path chosen in the file
 * dialog. Upload and download both report through m_helper.BuildSuccessfulResult and
 * buildReturnData, with the same legacy serialization type and root name, so callers get one
 * response shape. The class also declares delegate types for its event handlers.
 */
using Ionic.Zlib;
using SecureClientCore.Utility;
using Surpass.Common.CustomEditors;
using Surpass.Common.CustomEditors.Annotation;
using Surpass.Common.Errors;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using Surpass.Common.Annotation;
using Response = SecureClientCore.Model.Response;
using SecureClientCore.Local.Enums;
using SecureClientCore.Local.Models;
using SecureClientCore.Remote.Models;
using Surpass.Common.Statics;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        /// <summary>
        /// This is a public, non-readonly static field, so any code can replace the factory for
        /// every CCommunications instance at once.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// For ["mp3","WAV"] the result is "*.mp3;*.wav
        /// Files(*.mp3;*.wav)|*.mp3;*.wav|MP3(mp3)|*.mp3|WAV(wav)|*.wav": a combined entry first,
        /// then one entry per type, with extensions lower-cased and labels upper-cased.
        /// </summary>
        public string BuildFileFilter(IEnumerable<string> myTypeList)
        {
            // This stays true for an empty list, so no separators are added and the result is just
            // " Files()|".
            bool firstOne = true;
            var scope = new StringBuilder();
            var scope2 = new StringBuilder();
            var scope3 = new StringBuilder();
            foreach (var type in myTypeList)
            {
                if (firstOne)
                {
                    firstOne = false;
                }
                else
                {
                    scope.Append(';');
                    scope2.Append(';');
                    scope3.Append('|');
                }
                scope2.AppendFormat("*.{0}", type.ToLower());
                scope.AppendFormat("*.{0}", type.ToLower());
                scope3.AppendFormat("{0}({1})|*.{1}", type.ToUpper(), type.ToLower());
            }
            var fileFilter = new StringBuilder();
            fileFilter.AppendFormat("{0} Files({1})|{1}", scope, scope2);
            if (!firstOne)
            {
                fileFilter.Append('|');
            }
            fileFilter.Append(scope3);
            return fileFilter.ToString();
        }

        public string UploadCandidateAudio(int documentId, string itemId, int examSessionId,
            List<Model.AudioChunk> audioChunks, bool saveAllAttempts = false)
        {
            // The audio is stored under the item id with an .opus extension. The service result
            // only appears inside the success message text.
            var result = m_documentsService.SaveAudioChunks(documentId, $"{itemId}.opus", examSessionId, audioChunks,
                saveAllAttempts);
            string message = $"Request succeeded with status code {result}";
            return buildReturnData(m_helper.BuildSuccessfulResult(message), EXmlSerializationType.FixedLegacyCoordinate,
                "CandidateResponseReturnData");
        }

        public string DownloadAudio(int documentId, string itemId, int examSessionId)
        {
            var audioChunks = m_documentsService.DownloadAudio(documentId);
            // A null or empty chunk array gives an empty message. Otherwise each chunk's text is
            // followed by CRLF.
            var errorMessage = audioChunks != null && audioChunks.Length > 0
                ? string.Concat(audioChunks.Select(a => $"{a}\r\n"))
                : string.Empty;
            return buildReturnData(m_helper.BuildSuccessfulResult(errorMessage),
                EXmlSerializationType.FixedLegacyCoordinate, "CandidateResponseReturnData");
        }

        private void SaveDownloadedFileIfNeeded(byte[] file)
        {
            var fileInfo = new FileInfo(m_fileDialog.FileName);
            if (fileInfo.Exists)
            {
                // If an existing file is locked for writing, it is left untouched and nothing is
                // reported. In every other case the bytes create or overwrite the file.
                if (fileInfo.IsFileLockedForWrite())
                    //should not be able to write to file if locked for writing
                    return;
            }

            File.WriteAllBytes(m_fileDialog.FileName, file);
        }

        public delegate void MyEventHandler(string foo);

        public delegate void LaunchAudioSettingsEventHandler(string request);
        public delegate void SetUpExamForResilienceMode(string username, string candidateDetails, string keyCode,
            int examInstanceIdInt, string confirmCandDetailsReturn);

        private delegate void OnSubmitExam(string token, string hash, int examInstanceId);

        public delegate void RequestSecureClientScoreReportWindowDelegate(bool isTopMost, string wrapperUrl,
            string reportUrl);

        private delegate void doToggleAutoSync(bool state);

        public delegate void RaiseQuitEventHandler(Enums.EExitType type, string currentState);
    }
}
