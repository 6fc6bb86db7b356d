/*
 * Chooses the markable group class from an element's gTy attribute: 21 builds an
 * ExtendedMatchingMarkableGroup and any other value returns null.
 */
using System;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Custom.MarkableGroups.ExtendedMatching;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Custom.MarkableGroups
{
    internal static class MarkableGroupHelper
    {
        internal static MarkableGroup GetMarkableGroup(XElement groupXElement)
        {
            var attribute = groupXElement.Attribute("gTy")?.Value;
            // A missing attribute converts to 0, and non-numeric text throws.
            var id = Convert.ToInt32(attribute);
            switch (id)
            {
                case 21:
                    return new ExtendedMatchingMarkableGroup(groupXElement);
            }

            return null;
        }
    }
}
