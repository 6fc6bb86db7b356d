/*
 * Declares creation of a hotspot answer area from its element, the correct-area element and a
 * scale factor.
 */
using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Hotspot.AnswerArea
{
    public interface IHotspotAnswerAreaFactory
    {
        HotSpotAnswerArea CreateAnswerArea(XElement answerAreaElement, XElement correctAnswerAreaElement, float scaleKoef);
    }
}
