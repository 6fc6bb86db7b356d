namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request
{
    /// <summary>
    /// Defines the request object for the External Adaptive Api.
    /// </summary>
    public class ExternalAdaptiveRequest
    {
        /// <summary>
        /// Engine endpoint; must be a non-blank string matching the validator's URI pattern.
        /// </summary>
        public string Source { get; set; }

        public ExternalAdaptiveRequestModel RequestModel { get; set; }
    }
}
