/*
 * Serialisable status of a job runner: whether sync is enabled, plus lists of download, upload and
 * failed-upload jobs and errors.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SecureClientCore.Sync.InfoObjects
{
    public interface IJobRunnerInfoObject: ISerialisedObject
    {
        bool HasSyncEnabled { get; set; }
        List<DownloadJob> DownloadJobs { get; set; }
        List<UploadJob> UploadJobs { get; set; }
        List<FailedUploadJob> FailedUploadJobs { get; set; }
        List<Error> Errors { get; set; }
    }
}
