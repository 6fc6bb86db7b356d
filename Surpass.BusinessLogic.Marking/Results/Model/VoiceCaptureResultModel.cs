namespace Surpass.BusinessLogic.Marking.Results.Model
{
    /// <summary>
    /// Response holds the audio as Base64 text, so it is about a third larger than the raw bytes.
    /// </summary>
    public class VoiceCaptureResultModel : BaseResultModel
    {
        /// <summary>
        /// Base 64 Encoded audio
        /// </summary>
        public string Response { get; set; }

        /// <summary>
        /// File type e.g. .mp3
        /// </summary>
        public string FileType { get; set; }
    }
}
