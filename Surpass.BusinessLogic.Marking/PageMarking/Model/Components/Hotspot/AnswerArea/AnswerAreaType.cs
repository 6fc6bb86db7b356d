/*
 * Lists hotspot answer area shapes, with lower-case Description texts "polygon" and "rectangle".
 */
using System.ComponentModel;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Hotspot.AnswerArea
{
    public enum AnswerAreaType
    {
        [Description("polygon")]
        Polygon = 0, 

        [Description("rectangle")]
        Rectangle = 1
    }    
}
