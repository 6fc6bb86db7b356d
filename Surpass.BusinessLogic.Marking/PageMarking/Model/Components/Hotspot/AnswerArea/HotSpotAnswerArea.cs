namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Hotspot.AnswerArea
{
    /// <summary>
    /// Base of a hotspot answer area; the shape is one of <see cref="AnswerAreaType"/>.
    /// </summary>
    public abstract class HotSpotAnswerArea
    {
    }
}
