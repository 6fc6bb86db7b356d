/*
 * Picks the next item or item group to deliver in a branching section. With no current item id it
 * starts from the section's first item rule. Otherwise it looks up the rule for that id, maps the
 * last response and asks the condition evaluator whether the rule's condition holds. A satisfied
 * rule yields its items. An unsatisfied one makes the method call itself with the rule's first
 * item id and the same response, until a condition passes or the section ends.
 */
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
    internal class BranchingAlgorithmController : IQuestionPickerService
    {
        private readonly IBranchingSectionRules m_branchingSectionRules;

        private readonly IBranchingCondition<IEnumerable<DeliveredItemResponse>> m_itemResponses;

        private readonly IDeliveredItemResponseMapper m_deliveredItemResponseMapper;

        public BranchingAlgorithmController(IBranchingSectionRules branchingSectionRules,
            IBranchingCondition<IEnumerable<DeliveredItemResponse>> itemResponses,
            IDeliveredItemResponseMapper deliveredItemResponseMapper)
        {
            // All three dependencies are required, since GetNextItem uses each without further
            // null checks.
            if (branchingSectionRules == null) throw new ArgumentNullException(nameof(branchingSectionRules));
            if (itemResponses == null) throw new ArgumentNullException(nameof(itemResponses));
            if (deliveredItemResponseMapper == null) throw new ArgumentNullException(nameof(deliveredItemResponseMapper));
            m_branchingSectionRules = branchingSectionRules;
            m_itemResponses = itemResponses;
            m_deliveredItemResponseMapper = deliveredItemResponseMapper;
        }

        /// <summary>
        /// nextItemId counts as an item id only when it is a string, so a value of any other type,
        /// or an empty string, restarts from the first rule.
        /// </summary>
        public IQuestionPickerResponse GetNextItem<TAdditionalData>(IItemResponse lastItemReponse,
            TAdditionalData nextItemId)
        {
            var nextItem = nextItemId as string;
            if (string.IsNullOrEmpty(nextItem))
            {
                // ItemRules may be null or empty, and either case ends the section at once.
                var item = m_branchingSectionRules.ItemRules?.FirstOrDefault();
                if (item == null)
                {
                    return new QuestionPickerResponse {IsEndOfSection = true};
                }

                var itemIds = getNextItemIds(item);

                // Two ids give IsItemGroup true, one gives false, and none marks the end of the
                // section.
                return new QuestionPickerResponse
                {
                    NextItems = itemIds,
                    IsItemGroup = itemIds.Count > 1,
                    IsEndOfSection = !itemIds.Any()
                };
            }

            var ruleItem = BranchingUtility.GetNextItemRule(m_branchingSectionRules, nextItem);
            // A missing rule, or a last response without item responses, ends the section instead
            // of throwing.
            if (ruleItem == null || lastItemReponse?.ItemResponses == null)
            {
                return new QuestionPickerResponse {IsEndOfSection = true};
            }

            var reponses = m_deliveredItemResponseMapper.Map(lastItemReponse);
            var nextItems = getNextItemIds(ruleItem);

            try
            {
                if (m_itemResponses.IsSatisfied(ruleItem.Condition, reponses))
                {
                    return new QuestionPickerResponse
                    {
                        NextItems = nextItems,
                        IsItemGroup = nextItems.Count > 1,
                        IsEndOfSection = !nextItems.Any()
                    };
                }
            }
            catch (BranchingConditionEvaluationException exc)
            {
                // Tags the exception with the rule's item id before rethrowing, and the bare throw
                // keeps the original stack trace.
                exc.ItemId = ruleItem.ItemId;
                throw;
            }

            if (!nextItems.Any())
            {
                return new QuestionPickerResponse {IsEndOfSection = true};
            }

            // When the condition is not met, this retries with the rule's first item id and reuses
            // the same last response, so the rule for that id is tested against it.
            return GetNextItem(lastItemReponse, nextItems.Select(ex => ex.ItemId).FirstOrDefault());
        }

        /// <summary>
        /// A rule's own ItemId takes priority over its group. Otherwise group entries with empty
        /// ids are dropped, so a group of A, an empty id and B gives A and B.
        /// </summary>
        private List<NextItem> getNextItemIds(BranchingItemRule rule)
        {
            var itemId = rule.ItemId;
            var nextItems = new List<NextItem>();
            if (!string.IsNullOrEmpty(itemId))
            {
                nextItems.Add(new NextItem {ItemId = itemId});
            }
            else if (rule.ItemGroup != null && rule.ItemGroup.Any())
            {
                rule.ItemGroup.ToList().ForEach(c =>
                {
                    if (!string.IsNullOrEmpty(c.ItemId))
                    {
                        nextItems.Add(new NextItem {ItemId = c.ItemId});
                    }
                });
            }

            return nextItems;
        }
    }
}
