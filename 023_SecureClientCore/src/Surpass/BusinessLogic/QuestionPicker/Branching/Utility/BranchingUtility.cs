using System;
using System.Linq;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Branching.Models;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Utility
{
    internal static class BranchingUtility
    {
        /// <summary>
        /// Returns the rule that follows the first rule matching currentItemId, so array order is
        /// the branching order. Returns null when there are no rules, when nothing matches, or when
        /// the match is the last rule.
        /// </summary>
        public static BranchingItemRule GetNextItemRule(this IBranchingSectionRules branchingSectionRules, string currentItemId)
        {
            var itemRules = branchingSectionRules.ItemRules;
            var itemRuleForCurrentItemId = itemRules
                ?.FirstOrDefault(br => CheckItemIdValidity(br, currentItemId));

            if (itemRuleForCurrentItemId != null)
            {
                // Looks up the position of the matched rule so that the rule after it can be read.
                var itemRuleIndex = Array.IndexOf(branchingSectionRules.ItemRules, itemRuleForCurrentItemId);
                if (branchingSectionRules.ItemRules.Length > itemRuleIndex + 1)
                {
                    return branchingSectionRules.ItemRules[itemRuleIndex + 1];
                }
            }

            return null;
        }

        /// <summary>
        /// Verifies whether the given ItemRule has the item in consideration as an associated identifier.
        /// This could be either a direct ItemId attribute or available as a reference within an ItemGroup's ItemIds 
        /// attribute.
        /// </summary>
        /// <param name="itemRule"></param>
        /// <param name="currentItemId"></param>
        /// <returns></returns>
        private static bool CheckItemIdValidity(BranchingItemRule itemRule, string currentItemId)
        {
            // if ItemId attribute has a value, check that for validity, else check ItemGroup.ItemIds attribute
            return !string.IsNullOrEmpty(itemRule.ItemId) 
                ? itemRule.ItemId == currentItemId 
                : itemRule.ItemGroup.Any(ibg => ibg.ItemId == currentItemId);
        }
    }
}
