/*
 * Decides whether a candidate passed a section of the structure XML, whose item elements carry
 * their marks as attributes. Items flagged nonScored are excluded, and each remaining item's mark
 * comes from getUserMark, which uses the first available of several attributes. A section either
 * compares its summed mark with a pass level, or compares a mark or percentage against upper and
 * lower bounds, over the section or the whole structure. MarkSection runs the detailed method and
 * keeps only the outcome and percentage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.SectionMarking.Interfaces;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.Common.Model.Sections.Enums;
using Surpass.Common.Model.Utilities.Mathematics;

namespace Surpass.BusinessLogic.Marking.SectionMarking
{
    public class SectionMarker : ISectionMarker
    {
        #region Private Methods
        private bool isNonScoredItem(XElement itemElement)
        {
            // An item is non-scored only when the nonScored attribute exists, is not empty and
            // converts to the integer 1; a value that is not an integer makes the cast throw.
            return itemElement.Attribute("nonScored") != null && !string.IsNullOrEmpty(itemElement.Attribute("nonScored").Value) && (int)itemElement.Attribute("nonScored") == 1;
        }

        private List<XElement> getScoredItems(XElement itemsParentElement)
        {
            return itemsParentElement.Descendants("item").Where(i => !isNonScoredItem(i)).ToList();
        }
        #endregion

        #region ISectionMarker Methods
        /// <summary>
        /// Calculates whether a section has been passed/failed, and returns a coresponding SectionMarkResult.
        /// </summary>
        /// <param name="structureXml">The structure xml file uploaded from Authoring</param>
        /// <param name="sectionId">The ID of the section to mark</param>
        /// <returns>SectionMarkResult</returns>
        public SectionMarkResult MarkSection(XElement structureXml, int sectionId)
        {
            SectionMarkDetailResult result = new SectionMarkDetailResult() { Outcome = ESectionOutcome.NoValue };
            SectionMarkDetailResult detailResults = MarkSectionForMarkingDetails(structureXml, sectionId);
            if (detailResults != null)
            {
                result.Outcome = detailResults.Outcome;
                result.UserPercentage = detailResults.UserPercentage;
            }

            return result;
        }

        /// <summary>
        /// Calculates whether a section has been passed/failed, and returns a coresponding SectionMarkResult containing extra marking
        /// information.
        /// </summary>
        /// <param name="structureXml">The structure xml file uploaded from Authoring</param>
        /// <param name="sectionId">The ID of the section to mark</param>
        /// <param name="roundingDecimalPlaces">The number of decimal places to round results to, pass nul to not round</param>
        /// <returns>SectionMarkDetailResult</returns>
        public SectionMarkDetailResult MarkSectionForMarkingDetails(XElement structureXml, int sectionId, int? roundingDecimalPlaces = null)
        {
            // Only the first section whose id equals sectionId is used; if none matches, an
            // exception is thrown.
            var section = structureXml.Descendants("section").FirstOrDefault(s => s.GetAttributeValue("id", 0) == sectionId);
            if (section == null)
            {
                throw new Exception("Section not found");
            }

            SectionMarkDetailResult result = new SectionMarkDetailResult() { Outcome = ESectionOutcome.NoValue };
            ESectionPassType passType = section.GetAttributeValue("sectionPassType", ESectionPassType.Failed);
            decimal passValue = section.GetAttributeValue("passLevelValue", 0m);

            // The Surpass content author will have access to these values, but not every time... hence the check on 0
            if (passType == ESectionPassType.UserMark && passValue > 0)
            {
                // Total user mark vs Total Mark
                var scoredItems = getScoredItems(section);
                // Here sectionMarkTotal holds the summed candidate marks and sectionUserMark the
                // summed totalMark values. For example, marks of 7 out of 10 against a pass level
                // of 6 pass, with a percentage of 70.
                decimal sectionMarkTotal = scoredItems.Sum(i => getUserMark(i));
                decimal sectionUserMark = scoredItems.Sum(i => i.GetAttributeValue("totalMark", 0m));
                // Marks reaching the pass level pass the section; fewer fail it.
                result.Outcome = sectionMarkTotal >= passValue ? ESectionOutcome.Passed : ESectionOutcome.Failed;
                // A zero total gives 0 percent instead of dividing by zero, and the percentage
                // itself is never rounded.
                result.UserPercentage = sectionUserMark > 0m ? (sectionMarkTotal / sectionUserMark) * 100 : 0m;
                // Only the user mark is rounded, and only when a place count is given; the total
                // mark is stored as summed.
                result.UserMark = roundingDecimalPlaces == null ? sectionMarkTotal : SurpassMath.Round(sectionMarkTotal, roundingDecimalPlaces ?? 0, MidpointRounding.AwayFromZero);
                result.TotalMark = sectionUserMark;
            }
            else
            {
                // Percentage
                decimal upperValue = section.GetAttributeValue("upperValue", 0m);
                decimal lowerValue = section.GetAttributeValue("lowerValue", 0m);

                // With the Mark value type, the bounds are compared against the raw summed mark,
                // so the variable named percentage then holds a mark.
                ESectionPassMarkType markType = section.GetAttributeValue("valueType", ESectionPassMarkType.Mark);
                ESectionsToCheck sectionsToCheckType = section.GetAttributeValue("sectionsToCheck", ESectionsToCheck.CurrentSection);

                // CurrentSection limits the items to this section; any other setting takes every
                // scored item in the whole structure.
                var scoredItems = getScoredItems(sectionsToCheckType == ESectionsToCheck.CurrentSection ? section : structureXml);
                decimal userMarkTotal = scoredItems.Sum(i => getUserMark(i));
                decimal sectionUserMark = scoredItems.Sum(i => i.GetAttributeValue("totalMark", 0m));
                decimal percentage;

                if (markType == ESectionPassMarkType.Mark)
                {
                    percentage = userMarkTotal;
                }
                else
                {
                    // For example, 15 out of 20 gives 75.
                    percentage = sectionUserMark != 0m ? (userMarkTotal / sectionUserMark) * 100 : 0m;
                }

                // Equal bounds act as a single pass threshold, so there is no undecided result;
                // with both bounds at 50, a value of 50 passes.
                if (upperValue == lowerValue)
                {
                    result.Outcome = percentage >= upperValue ? ESectionOutcome.Passed : ESectionOutcome.Failed;
                }
                else
                {
                    // With distinct bounds, values at or above upperValue pass, values below
                    // lowerValue fail, and anything between leaves NoValue; with bounds of 40 and
                    // 60, a value of 50 gives NoValue.
                    if (percentage >= upperValue)
                    {
                        result.Outcome = ESectionOutcome.Passed;
                    }
                    else if (percentage < lowerValue)
                    {
                        result.Outcome = ESectionOutcome.Failed;
                    }
                }

                result.UserMark = roundingDecimalPlaces == null ? userMarkTotal : SurpassMath.Round(userMarkTotal, roundingDecimalPlaces ?? 0, MidpointRounding.AwayFromZero);
                result.TotalMark = sectionUserMark;
            }

            return result;
        }

        private decimal getUserMark(XElement item)
        {
            // An actualUserMark attribute takes precedence. Otherwise markingType 1 uses
            // markerUserMark, or 0 when it is empty, and any other marking type derives the mark
            // from userMark and totalMark.
            var userMark = (string)item.Attribute("actualUserMark");

            if (string.IsNullOrEmpty(userMark))
            {
                userMark = item.GetAttributeValue("markingType", 0) == 1 ?
                     (string.IsNullOrEmpty(item.GetAttributeValue<string>("markerUserMark", null)) ? "0" : item.GetAttributeValue<string>("markerUserMark", null)) :
                                                                    getActualUserMark(item).ToString();
            }
            // Convert.ToDecimal parses using the current culture and throws on text that is not a
            // number.
            return Convert.ToDecimal(userMark);
        }

        private decimal getActualUserMark(XElement item)
        {
            var userMark = item.GetAttributeValue<string>("userMark", null);
            var totalMark = item.GetAttributeValue<string>("totalMark", null);

            // userMark is multiplied by totalMark, so 0.75 and 4 give 3; if either attribute is
            // missing or empty, the result is 0.
            return !string.IsNullOrEmpty(userMark) && !string.IsNullOrEmpty(totalMark) ? Convert.ToDecimal(userMark) * Convert.ToDecimal(totalMark) : 0m;
        }
        #endregion
    }
}
