/*
 * Reports the controller's state as XML: an online flag, a status code worked out from the sync
 * job info, the current suffix and the nested syncInfo element. Status is never stored; each read
 * calls WorkOutStatus, which needs SyncInfo to be set.
 */
using System.Xml.Serialization;

namespace SecureClientCore.Sync.InfoObjects
{
    [XmlRoot("syncControllerInfoObject", IsNullable = false)]
    public class CSyncControllerInfoObject : CSerialisedObject
    {
        [XmlAttribute(AttributeName = "online")]
        public int IsOnline { get; set; }

        [XmlAttribute(AttributeName = "status")]
        public int Status
        {
            get
            {
                return WorkOutStatus();
            }
            set
            {
                // disregard change as value is computed.
            }
        }

        [XmlElement(ElementName = "currentSuffix")]
        public CurrentSuffix CurrentSuffix { get; set; }

        [XmlElement(ElementName = "syncInfo")]
        public CJobRunnerInfoObject SyncInfo { get; set; }

        public CSyncControllerInfoObject()
        {
        }

        /// <summary>
        /// Sets Enabled on the new job info to 1, but HasSyncEnabled stays false, so Status reads
        /// as NotRunning until a caller sets it.
        /// </summary>
        public CSyncControllerInfoObject(string suffix)
        {
            IsOnline = 0;

            this.CurrentSuffix = new CurrentSuffix { Value = suffix };
            this.SyncInfo = new CJobRunnerInfoObject();
            this.SyncInfo.Enabled = 1;
        }

        public CSyncControllerInfoObject(string suffix, CJobRunnerInfoObject jobRunnerInfoObject)
        {
            IsOnline = 0;

            this.SyncInfo = jobRunnerInfoObject;
            this.CurrentSuffix = new CurrentSuffix { Value = suffix };
        }

        /// <summary>
        /// The checks run in order, so with HasSyncEnabled true, one error and two download jobs
        /// the result is Error, not Syncing.
        /// </summary>
        public int WorkOutStatus()
        {
            if (!SyncInfo.HasSyncEnabled)
            {
                return (int)EClientSyncControllerStatusCode.NotRunning;
            }

            if (SyncInfo.Errors.Count > 0)
            {
                return (int)EClientSyncControllerStatusCode.Error;
            }

            if (SyncInfo.DownloadJobs.Count > 0 || SyncInfo.UploadJobs.Count > 0 || SyncInfo.FailedUploadJobs.Count > 0)
            {
                return (int)EClientSyncControllerStatusCode.Syncing;
            }

            return (int)EClientSyncControllerStatusCode.Running;
        }
    }

    public class CurrentSuffix
    {
        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
    }
}
