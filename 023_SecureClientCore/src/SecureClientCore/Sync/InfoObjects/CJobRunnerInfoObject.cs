/*
 * Holds the sync job status that goes into the syncInfo XML element: an enabled flag as an
 * attribute, plus lists of download jobs, upload jobs, failed upload jobs and errors.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SecureClientCore.Sync.InfoObjects
{
    [XmlRoot("syncInfo", IsNullable = false)]
    public class CJobRunnerInfoObject : CSerialisedObject, IJobRunnerInfoObject
    {
        /// <summary>
        /// Not written to XML; CSyncControllerInfoObject uses it to decide whether sync counts as
        /// running.
        /// </summary>
        [XmlIgnore]
        public bool HasSyncEnabled { get; set; }

        [XmlAttribute(AttributeName = "enabled")]
        public int Enabled { get; set; }

        [XmlArray("downloadJobs")]
        [XmlArrayItem("downloadJob")]
        public List<DownloadJob> DownloadJobs { get; set; }

        [XmlArray("uploadJobs")]
        [XmlArrayItem("uploadJob")]
        public List<UploadJob> UploadJobs { get; set; }

        [XmlArray("failedUploadJobs")]
        [XmlArrayItem("failedUploadJob")]
        public List<FailedUploadJob> FailedUploadJobs { get; set; }

        [XmlArray("errors")]
        [XmlArrayItem("error")]
        public List<Error> Errors { get; set; }

        /// <summary>
        /// Empty lists let status checks read Count without null checks.
        /// </summary>
        public CJobRunnerInfoObject()
        {
            HasSyncEnabled = false;
            Enabled = 0;
            DownloadJobs = new List<DownloadJob>();
            UploadJobs = new List<UploadJob>();
            FailedUploadJobs = new List<FailedUploadJob>();
            Errors = new List<Error>();
        }
    }
}
