/*
 * Downloads CDN files for a relative payload path, reattempting on failure.
 */
namespace SecureClientCore.CDNResources {
    public interface ICDNResourceController {
        void DownloadCDNFilesWithReattempt(string relativePayloadPath);
    }
}
