namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components
{
    /// <summary>
    /// Numeric values are fixed codes from page XML, not ordinal positions.
    /// </summary>
    internal enum EComponentType
    {
        VoiceCapture = 23,
        Tooltip = 4,
        MultipleChoice = 10,
        Gapfill = 11,
        SelectFromAList = 12,
        ImageMap = 15,
        DragAndDrop = 16,
        Custom = 20,
        Tbs = 25,
        Cqt = 26,
        FractionEntry = 27,
        CqtTable = 28,
        Likert = 503
    }
}
