/*
 * Moves forward through a section's rules in XML order by returning the rule after the one holding
 * the current item. A rule matches by its own item id or, when it has none, by any member of its
 * group.
 */
using System.Linq;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Branching.Models;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Utility
{
  internal static class BranchingUtility
  {
    public static BranchingItemRule GetNextItemRule(this IBranchingSectionRules branchingSections,
      string currentItemId)
    {
      if (branchingSections.ItemRules != null)
      {
        var nextItemRuleToBeEvaluatedCondition = branchingSections.ItemRules.FirstOrDefault(x => itemRuleOrGroupMatchesCurrentItemId(x, currentItemId));
        if (nextItemRuleToBeEvaluatedCondition != null)
        {
          var currentIndexOfNextRule = branchingSections.ItemRules.Select((p, i) => new {i, Presentation = p})
            .First(ind => ind.Presentation == nextItemRuleToBeEvaluatedCondition).i;
          // With rules for A, for group B and C, and for D: current C matches index 1 and returns
          // the D rule, while current D sits at index 2, and 3 <= 3 gives null.
          if (branchingSections.ItemRules.Length <= currentIndexOfNextRule + 1)
          {
            return null;
          }
          return branchingSections.ItemRules[currentIndexOfNextRule + 1];
        }
      }
      return null;
    }

    private static bool itemRuleOrGroupMatchesCurrentItemId(BranchingItemRule itemRule, string currentItemId)
    {
      if (!string.IsNullOrEmpty(itemRule.ItemId))
      {
        return itemRule.ItemId == currentItemId;
      }
      return itemRule.ItemGroup.Any(y => y.ItemId == currentItemId);
    }
  }
}
