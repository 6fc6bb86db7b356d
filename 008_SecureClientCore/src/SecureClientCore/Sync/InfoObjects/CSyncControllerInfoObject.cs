/*
 * Describes the sync controller as XML: an online flag, a status computed on read, the current
 * suffix and the nested job runner info.
 */
using System.Xml.Serialization;

namespace SecureClientCore.Sync.InfoObjects
{
    [XmlRoot("syncControllerInfoObject", IsNullable = false)]
    public class CSyncControllerInfoObject : CSerialisedObject
    {
        [XmlAttribute(AttributeName = "online")]
        public int IsOnline { get; set; }

        /// <summary>
        /// XmlSerializer only writes properties that also have a setter, so the empty setter keeps
        /// Status in the output; values set on it are dropped.
        /// </summary>
        [XmlAttribute(AttributeName = "status")]
        public int Status
        {
            get { return WorkOutStatus(); }
            set { }
        }

        [XmlElement(ElementName = "currentSuffix")]
        public CurrentSuffix CurrentSuffix { get; set; }

        [XmlElement(ElementName = "syncInfo")]
        public CJobRunnerInfoObject SyncInfo { get; set; }

        /// <summary>
        /// For XmlSerializer. SyncInfo stays null here and must be set before Status is read.
        /// </summary>
        public CSyncControllerInfoObject()
        {
        }

        public CSyncControllerInfoObject(string suffix)
        {
            IsOnline = 0;
            CurrentSuffix = new CurrentSuffix { Value = suffix };
            SyncInfo = new CJobRunnerInfoObject();
            // HasSyncEnabled stays false, so Status reads 0 until a caller sets it.
            SyncInfo.Enabled = 1;
        }

        public CSyncControllerInfoObject(string suffix, CJobRunnerInfoObject jobRunnerInfoObject)
        {
            IsOnline = 0;
            CurrentSuffix = new CurrentSuffix { Value = suffix };
            SyncInfo = jobRunnerInfoObject;
        }

        /// <summary>
        /// Checks in order: sync off gives 0, any error 3, any download, failed upload or upload
        /// job 2, otherwise 1. E.g. enabled with one error and two downloads gives 3.
        /// </summary>
        public int WorkOutStatus()
        {
            if (!SyncInfo.HasSyncEnabled)
                return 0;
            if (SyncInfo.Errors.Count > 0)
                return 3;
            if (SyncInfo.DownloadJobs.Count > 0)
                return 2;
            if (SyncInfo.FailedUploadJobs.Count > 0)
                return 2;
            if (SyncInfo.UploadJobs.Count > 0)
                return 2;
            return 1;
        }
    }
}
