using System;
using System.Collections.Generic;
using System.Linq;
using Surpass.BusinessLogic.QuestionPicker.Branching.Conditions;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Branching.Models;
using Surpass.BusinessLogic.QuestionPicker.Branching.Utility;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Model.UserResponses.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Branching
{
  /// <summary>
  ///   This algorithm controller supports branching functionality for an exam section.
  ///   The exam section needs to define branching rules in its skinning file.
  /// </summary>
  internal class BranchingAlgorithmController : IQuestionPickerService
  {
    private readonly IBranchingSectionRules m_branchingSectionRules;
    private readonly IBranchingCondition<IEnumerable<DeliveredItemResponse>> m_itemResponses;
    private readonly IDeliveredItemResponseMapper m_deliveredItemResponseMapper;

    /// <summary>
    ///   Constructor for BranchingAlgorithmController
    /// </summary>
    /// <param name="branchingSectionRules">Branching rules for an exam section.</param>
    /// <param name="itemResponses">User's responses to test Items previously.</param>
    /// <param name="deliveredItemResponseMapper">Delivered Item Response Mapper</param>
    public BranchingAlgorithmController(IBranchingSectionRules branchingSectionRules,
      IBranchingCondition<IEnumerable<DeliveredItemResponse>> itemResponses, IDeliveredItemResponseMapper deliveredItemResponseMapper)
    {
      if (branchingSectionRules == null)
      {
        throw new ArgumentNullException(nameof(branchingSectionRules));
      }

      if (itemResponses == null)
      {
        throw new ArgumentNullException(nameof(itemResponses));
      }
      if(deliveredItemResponseMapper == null)
      {

        throw new ArgumentNullException(nameof(deliveredItemResponseMapper));
      }
      m_branchingSectionRules = branchingSectionRules;
      m_itemResponses = itemResponses;
      m_deliveredItemResponseMapper = deliveredItemResponseMapper;
    }

    /// <summary>
    ///   Next Item Method. Since algorithm supports branching, it needs the item responses passed to it.
    ///   If no item responses are passed in the method parameter, then it is the first item of the section.
    /// </summary>
    /// <param name="previousResponses">Previous Item Response</param>
    /// <param name="additionalData"></param>
    /// <returns></returns>
    public IQuestionPickerResponse GetNextItem<TAdditionalData>(IItemResponse previousResponses, TAdditionalData additionalData)
    {
      // additionalData is read as the id of the item just delivered; any non-string value gives
      // null here and is handled as the start of the section.
      var currentItemId = additionalData as string;

      // No current item means the section is starting, so the first rule gives the first item or
      // group.
      if (string.IsNullOrEmpty(currentItemId))
      {
        if (m_branchingSectionRules.ItemRules != null && m_branchingSectionRules.ItemRules.Any())
        {
          var nextItemRule = m_branchingSectionRules.ItemRules.FirstOrDefault();
          var nextItemIds = getNextItemIds(nextItemRule);
          // A rule that names one item returns a single item; a group with two or more ids sets
          // IsItemGroup; a rule with no usable ids ends the section.
          return new QuestionPickerResponse {NextItems = nextItemIds, IsItemGroup = nextItemIds.Count > 1, IsEndOfSection = !nextItemIds.Any()};
        }

        return new QuestionPickerResponse {IsEndOfSection = true};
      }

      // The rule after the one holding the current item is the candidate next step; null means the
      // current item was in the last rule or in none.
      var nextItemRuleToBeEvaluated = m_branchingSectionRules.GetNextItemRule(currentItemId);

      // Without earlier responses no condition can be checked, so the section ends rather than
      // guessing a branch.
      if (nextItemRuleToBeEvaluated == null || previousResponses?.ItemResponses == null)
      {
        return new QuestionPickerResponse {IsEndOfSection = true};
      }

      var deliveredItems = m_deliveredItemResponseMapper.Map(previousResponses);

      // Ids are worked out before the condition is checked because a false condition still needs
      // them to skip past this rule.
      var mappedResponses = getNextItemIds(nextItemRuleToBeEvaluated);

      try
      {
        if (m_itemResponses.IsSatisfied(nextItemRuleToBeEvaluated.Condition, deliveredItems))
        {
          return new QuestionPickerResponse
          {
            NextItems = mappedResponses,
            IsItemGroup = mappedResponses.Count > 1,
            IsEndOfSection = !mappedResponses.Any()
          };
        }
      }
      catch (BranchingConditionEvaluationException branchingConditionEvaluationException)
      {
        // The evaluator does not know which rule it was checking, so the rule's item id is added
        // here before rethrowing.
        branchingConditionEvaluationException.ItemId = nextItemRuleToBeEvaluated.ItemId;
        throw;
      }

      // When the condition fails, the rule is skipped by recursing as if its first item had just
      // been delivered, which moves on to the rule after it. An empty rule ends the section.
      if (!mappedResponses.Any())
      {
        return new QuestionPickerResponse {IsEndOfSection = true};
      }

      return GetNextItem(previousResponses, mappedResponses.Select(x => x.ItemId).FirstOrDefault());
    }

    /// <summary>
    ///   Gets Next Item Id(s) based on the Item Rule
    /// </summary>
    /// <param name="nextItemRule">Next Item Rule</param>
    /// <returns></returns>
    private List<NextItem> getNextItemIds(BranchingItemRule nextItemRule)
    {
      // The result is never null; an empty list means the rule names nothing.
      var nextItems = new List<NextItem>();

      var itemId = nextItemRule.ItemId;

      // A single item attribute wins over a presentation group; blank ids inside a group are
      // dropped.
      if (!string.IsNullOrEmpty(itemId))
      {
        nextItems.Add(new NextItem {ItemId = itemId});
      }
      else if (nextItemRule.ItemGroup != null && nextItemRule.ItemGroup.Any())
      {
        nextItemRule.ItemGroup.ToList().ForEach(x =>
        {
          if (!string.IsNullOrEmpty(x.ItemId))
          {
            nextItems.Add(new NextItem {ItemId = x.ItemId});
          }
        });
      }

      return nextItems;
    }
  }
}
