/*
 * Media kinds for external tools; None is -1 and Image starts at 0, WebSite aliases Web at 15, so
 * QText follows as 16 and Csv is 18.
 */
namespace SecureClientCore.Enums
{
    public enum ExternalToolMediaType
    {
        None = -1,
        Image,
        Audio,
        Video,
        Swf,
        Flv,
        Pdf,
        Group,
        Html,
        Url,
        AnimationZip,
        OfficeDocument,
        Note,
        Source,
        Accommodations,
        CourseContent,
        Web,
        WebSite = Web,
        QText,
        StandAlone,
        Csv
    }
}
