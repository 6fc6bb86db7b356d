namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components
{
    /// <summary>
    /// Numeric values are fixed codes from page XML, not ordinal positions. The display-only types
    /// (Sketch to CountdownTimer) are dropped by Scene, as is any code not listed, so their values
    /// only have to differ from the marked types.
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
        Likert = 503,
        // A file attach component is a tooltip ("fun" 10) and keeps its code.
        FileAttach = Tooltip,
        Sketch = 1,
        FreehandPrimitive = 2,
        Answerarea = 3,
        Freehand = 5,
        Matchlist = 6,
        Ballistics = 7,
        MediaPlayer = 8,
        LabelGraphic = 9,
        CountdownTimer = 13
    }
}
