using Surpass.BusinessLogic.Marking.Exceptions;


namespace Surpass.BusinessLogic.Marking.ExamMarking.SectionSelector
{
    /// <summary>
    /// Tracks the number of sections of a particular SectionSelector that have been selected within a ChosenExam.
    /// </summary>
    public class SectionSelectorTracker
    {
        /// <summary>
        /// Count of how many sections have been selected
        /// </summary>
        public int SectionsSelectedCount { get; private set; }

        /// <summary>
        /// The ID of the SectionSelector element being tracked, potentially for use in exception messages.
        /// </summary>
        public readonly int SectionSelectorId;

        /// <summary>
        /// The required number of sections from this SectionSelector.
        /// </summary>
        public readonly int RequiredSections;

        /// <summary>
        /// The count starts at zero, and TotalMarksPerSection stays null until it is first set.
        /// </summary>
        public SectionSelectorTracker(int sectionSelectorId, int requiredSections)
        {
            this.SectionSelectorId = sectionSelectorId;
            this.RequiredSections = requiredSections;
            this.SectionsSelectedCount = 0;
        }

        /// <summary>
        /// Increments the number of sections that have been selected.
        /// If this exceeds the required number an exception will be thrown.
        /// </summary>
        public void AddSelectedSection()
        {
            // The count is incremented before the check. When this throws, the count is left at
            // RequiredSections + 1.
            ++this.SectionsSelectedCount;
            if (this.SectionsSelectedCount > this.RequiredSections)
                throw new SectionSelectorException("Too many sections selected for SectionSelector id " + SectionSelectorId + "; expected " + RequiredSections + ".");
        }

        /// <summary>
        /// The total marks for each section governed by the SectionSelector this tracker is tracking
        /// </summary>
        public decimal? TotalMarksPerSection { get; private set; }

        /// <summary>
        /// Sets the TotalMarksPerSection property if it's not already set to the value provided.
        /// </summary>
        /// <param name="totalMarksPerSection"></param>
        public void SetTotalMarksPerSectionIfNull(decimal totalMarksPerSection)
        {
            // The first value wins and later calls are ignored, so every section under one
            // selector is taken to share this total.
            if (!TotalMarksPerSection.HasValue) TotalMarksPerSection = totalMarksPerSection;
        }
    }
}
