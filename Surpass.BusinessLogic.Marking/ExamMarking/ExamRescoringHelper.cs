/*
 * Applies per-item rescoring rules to a full exam result XML. For each rule, applyRescoringRules
 * finds the matching assessment item. If the rule carries a raw response, that response is rebuilt
 * through the XDocumentHelper routines and setItemLevelAttributes, then stored back on the rule.
 * Otherwise the result XML itself gets the item's mark and flags and loses the item's p child.
 * setItemLevelAttributes reads the marking type through checkMarkingType, and setMark then writes
 * the mark, nonScored and rescored attributes. Any failure, including an item id that matches
 * nothing, surfaces as an ExamMarkingRescoringRulesException.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;

using Surpass.BusinessLogic.Marking.ExamMarking.Rescoring;
using Surpass.BusinessLogic.Marking.Exceptions;
using Surpass.Common.Model.Items;

using static Surpass.BusinessLogic.Marking.Utility.XDocumentHelpers.XDocumentHelper;
using static Surpass.BusinessLogic.Marking.Utility.Extensions;
using System.Linq;

namespace Surpass.BusinessLogic.Marking.ExamMarking
{
    public class ExamRescoringHelper
    {
        /// <summary>
        /// A single attribute mapping, userMark to um, passed to
        /// UpdateTargetNodeAtrributesFromSourceNodeAttributes when a raw response is rewritten; the
        /// class only reads it.
        /// </summary>
        private readonly Dictionary<string, string> m_pNodeToItemNodeAttributeMappings = new Dictionary<string, string> { { "userMark", "um" } };

        /// <summary>
        /// Returns resultDataFull, which is changed only on the path without a raw response; on the
        /// raw-response path the rewritten XML is stored on the rule's
        /// ItemCandidateResult.RawResponse, so callers read it from the rule.
        /// </summary>
        public XElement applyRescoringRules(XElement resultDataFull, ref ExamRescoringRule examRescoringRule)
        {
            try
            {
                // A null rule, a null list or an empty list skips the loop and returns
                // resultDataFull as given.
                if (examRescoringRule?.ItemRescoringrules?.Any() == true)
                {
                    foreach (var itemRescoring in examRescoringRule.ItemRescoringrules)
                    {
                        // Only item elements directly under /assessment/section match, and when
                        // ids repeat the first match is taken.
                        var ltAssessItem = resultDataFull.XPathSelectElement($"/assessment/section/item[@id='{itemRescoring.ID}']");

                        // If this exists then the item was presented
                        if (ltAssessItem != null)
                        {
                            if (itemRescoring.ItemCandidateResult.RawResponse != null)
                            {
                                // Put raw response back into the original data (remove existing if necessary)
                                itemRescoring.ItemCandidateResult.RawResponse =
                                    RemoveChildNodeIfExistsAndReplaceWithSelection(ltAssessItem, itemRescoring.ItemCandidateResult.RawResponse, "p");

                                // Mark the exam result as "rescored"
                                itemRescoring.ItemCandidateResult.RawResponse =
                                    setItemLevelAttributes(itemRescoring.ItemCandidateResult.RawResponse, itemRescoring.ID, itemRescoring.IsScoredItem, itemRescoring.ItemCandidateResult.UserMark);

                                // change the userMark to be the provided value from the flat XML (or 0 if not provided)
                                itemRescoring.ItemCandidateResult.RawResponse =
                            UpdateTargetNodeAtrributesFromSourceNodeAttributes(m_pNodeToItemNodeAttributeMappings, itemRescoring.ItemCandidateResult.RawResponse, "item", "p", $"[@id='{itemRescoring.ID}']", $"[@id='{itemRescoring.ID}']");
                            }
                            else
                            {
                                // set response XML to be returned to 0
                                resultDataFull = setItemLevelAttributes(resultDataFull, itemRescoring.ID, itemRescoring.IsScoredItem, itemRescoring.ItemCandidateResult.UserMark);

                                // remove item node if the item was not seen by candidate
                                var structureItem = resultDataFull.XPathSelectElement($@"/assessment/section/item/p[@id='{itemRescoring.ID}']");

                                // The null-conditional call lets an item without a p child pass
                                // without error.
                                structureItem?.Remove();

                            }
                        }
                        // If the item does not exist then something is wrong!
                        else
                        {
                            // This exception is caught by the handler below and wrapped, so
                            // callers see the outer message with this one as InnerException.
                            throw new ExamMarkingRescoringRulesException($"ItemID {itemRescoring.ID} rescoring rule does not match with any item in resultDataFull XML.");
                        }
                    }
                }
                return resultDataFull;
            }
            catch (Exception ex)
            {
                throw new ExamMarkingRescoringRulesException("Problem applying rescoring rules to resultDataFull.", ex);
            }

        }

        /// <summary>
        /// Takes the first item with this id anywhere under the element, a looser path than the one
        /// applyRescoringRules uses.
        /// </summary>
        private EItemMarkingType checkMarkingType(string itemID, XElement itemLevelXElement)
        {
            XElement itemLevelXElementObj = itemLevelXElement.XPathSelectElement("//item[@id='" + itemID + "']");
            return itemLevelXElementObj.GetAttributeValue<EItemMarkingType>("markingType");
        }

        private XElement setItemLevelAttributes(XElement itemLevelXElement, string itemID, bool isScoredItem, decimal mark = -1)
        {
            // check if item is order choice
            var itemMarkingType = checkMarkingType(itemID, itemLevelXElement);
            var itemLevelXElementObj = itemLevelXElement.XPathSelectElement("//item[@id='" + itemID + "']");
            decimal totalMark = itemLevelXElementObj.GetAttributeValue<decimal>("totalMark");
            // The flag is inverted: a scored item gives "0" for nonScored and an unscored one
            // gives "1".
            string isNoneScoredStr = isScoredItem ? "0" : "1";
            if (itemLevelXElementObj != null)
            {
                setMark(itemLevelXElement, itemID, mark, itemMarkingType, totalMark, isNoneScoredStr);
            }
            return itemLevelXElement;
        }

        private void setMark(XElement itemLevelXElement, string itemID, decimal mark, EItemMarkingType markingType, decimal totalMark, string isNoneScoredStr)
        {
            string itemID1 = "//item[@id='" + itemID + "']";
            var markElement = itemLevelXElement.XPathSelectElement(itemID1);
            if (markElement == null) return;
            // Both branches of the conditional yield mark, so objective items end with userMark
            // equal to mark; with the default of -1, that is -1.
            if (markingType == EItemMarkingType.Objective)
            {
                markElement.SetAttributeValue("userMark", itemLevelXElement.GetAttributeValue<decimal>("userMark") == mark ? itemLevelXElement.GetAttributeValue<decimal>("userMark") : mark);
            }
            else if (markingType == EItemMarkingType.Marker || markingType == EItemMarkingType.MarkerComments)
            {
                // Marker and MarkerComments items get markerUserMark instead; for any other
                // marking type, only nonScored and rescored are written.
                markElement.SetAttributeValue("markerUserMark", itemLevelXElement.GetAttributeValue<decimal>("markerUserMark") == (mark / totalMark) ? itemLevelXElement.GetAttributeValue<decimal>("markerUserMark") : (mark * totalMark));
            }
            // As with userMark, the value written is always isNoneScoredStr.
            markElement.SetAttributeValue("nonScored", itemLevelXElement.GetAttributeValue<string>("nonScored") == isNoneScoredStr ? itemLevelXElement.GetAttributeValue<string>("nonScored") : isNoneScoredStr);
            // Every item that reaches this line gets rescored="1", whatever its marking type.
            markElement.SetAttributeValue("rescored", "1");
        }
    }
}
