namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Hotspot.AnswerArea
{
    /// <summary>
    /// A point on the hotspot image, such as the one the candidate clicked.
    /// </summary>
    public class Point
    {
        public float X { get; set; }

        public float Y { get; set; }
    }
}
