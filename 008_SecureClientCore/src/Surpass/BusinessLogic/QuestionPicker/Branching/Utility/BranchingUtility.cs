using System.Linq;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Branching.Models;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Utility
{
    /// <summary>
    /// Utility class for branching classes.
    /// </summary>
    internal static class BranchingUtility
    {
        /// <summary>
        /// Gets the next item rule based on the current one.
        /// </summary>
        /// <returns>The next item rule to pick item from.</returns>
        /// <remarks>If it returns null then no more item is available to serve from the current rule hence algorith should continue to the next section rules.</remarks>
        public static BranchingItemRule GetNextItemRule(this IBranchingSectionRules sectionRules, string currentItemId)
        {
            BranchingItemRule[] rules = sectionRules.ItemRules;

            if (rules == null)
            {
                return null;
            }

            // The first rule matching by its own id or its group wins, so an item listed in
            // several rules resolves to the earliest one.
            BranchingItemRule currentRule = sectionRules.ItemRules.FirstOrDefault(e => itemRuleOrGroupMatchesCurrentItemId(e, currentItemId));

            if (currentRule == null)
            {
                return null;
            }
            else
            {
                // go to the next rule
                int currentIndex = System.Array.IndexOf(sectionRules.ItemRules, currentRule);

                // When the current rule is the last, null tells the caller to go on to the next
                // section's rules.
                if (sectionRules.ItemRules.Length - 1 <= currentIndex)
                {
                    return null;
                }

                // otherwise if not the last one
                return sectionRules.ItemRules[currentIndex + 1];
            }
        }
        /// <summary>
        /// Checks if the given item rule matches the current item id. This check either the item rule is itself matching the item id or it has a group with the item id.
        /// </summary>
        private static bool itemRuleOrGroupMatchesCurrentItemId(BranchingItemRule itemRule, string currentItemId)
        {
            // if the rule has its own item id then it is compared directly
            if (string.IsNullOrEmpty(itemRule.ItemId) == false)
            {
                // A non-empty ItemId takes precedence, and the group of that rule is not
                // consulted.
                return itemRule.ItemId == currentItemId;
            }
            else
            {
                // otherwise let look at the rules in the group

                var itemIdInItemGroup = itemRule.ItemGroup.Select(o => o.ItemId).ToArray();

                // else we have a group of Items
                return itemIdInItemGroup.Contains(currentItemId);
            }
        }
    }
}
