using System.Xml;

namespace SecureClientCore.TimeExtension
{
    /// <summary>
    /// This interface provides time extension on a closed exam.
    /// The classes that implements this interface are merely for Secure Client.
    /// </summary>
    public interface ITimeExtension
    {
        /// <summary>
        /// Pass in timing data as retrieved from the server, decides whether or not to extend time.
        /// </summary>
        bool ProcessExamTimingData(string keycode, XmlDocument resultsData, bool extendTimeOnDownloadExam = false);
    }
}
