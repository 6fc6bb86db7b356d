/*
 * Exam timing modes; ScheduledDurationMinutesPerSection is an alias of TimedSection, both 2.
 */
namespace SecureClientCore.TimeExtension
{
    /// <summary>
    /// Exam Duration Mode.
    /// </summary>
    public enum DurationMode
    {
        Untimed = 0,
        TimedExam = 1,
        TimedSection = 2,
        ScheduledDurationMinutesPerSection = TimedSection
    }
}
