/*
 * Picks the next item or item group in a branching section from the section's item rules and the
 * candidate's response. With no current item id it starts at the first rule. Otherwise it resolves
 * the current item's rule through BranchingUtility, maps the response into delivered item
 * responses and asks the injected condition evaluator whether the rule's condition holds. A
 * satisfied condition returns that rule's items, and an unsatisfied one recurses with the first
 * listed id. A missing rule, missing responses or an empty item list ends the section.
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

        /// <summary>
        /// All three collaborators are required, so a null one fails at construction rather than on
        /// the first GetNextItem call.
        /// </summary>
        public BranchingAlgorithmController(IBranchingSectionRules branchingSectionRules,
            IBranchingCondition<IEnumerable<DeliveredItemResponse>> itemResponses,
            IDeliveredItemResponseMapper deliveredItemResponseMapper)
        {
            if (branchingSectionRules == null)
            {
                throw new ArgumentNullException("branchingSectionRules");
            }

            if (itemResponses == null)
            {
                throw new ArgumentNullException("itemResponses");
            }

            if (deliveredItemResponseMapper == null)
            {
                throw new ArgumentNullException("deliveredItemResponseMapper");
            }

            m_branchingSectionRules = branchingSectionRules;
            m_itemResponses = itemResponses;
            m_deliveredItemResponseMapper = deliveredItemResponseMapper;
        }

        public IQuestionPickerResponse GetNextItem<TAdditionalData>(IItemResponse itemResponse, TAdditionalData additionalData)
        {
            // The current item id travels in the generic additional data. Anything that is not a
            // string, or is an empty string, is treated as the start of the section.
            string currentItemId = additionalData as string;

            if (string.IsNullOrEmpty(currentItemId))
            {
                if (m_branchingSectionRules.ItemRules == null || !m_branchingSectionRules.ItemRules.Any())
                {
                    return new QuestionPickerResponse { IsEndOfSection = true };
                }

                var firstItem = m_branchingSectionRules.ItemRules.FirstOrDefault();
                var newItemIdsList = GetItemIdList(firstItem);
                // More than one id marks a group of items shown together. A first rule whose item
                // id and group are both empty yields an empty list and ends the section.
                return new QuestionPickerResponse { NextItems = newItemIdsList, IsItemGroup = newItemIdsList.Count > 1, IsEndOfSection = !newItemIdsList.Any() };
            }

            var itemRule = BranchingUtility.GetBranchingItemRule(m_branchingSectionRules, currentItemId);

            // Without a rule for the current id, or without any responses to evaluate, there is
            // nothing to branch on, so the section ends.
            if (itemRule == null || itemResponse?.ItemResponses == null)
            {
                return new QuestionPickerResponse { IsEndOfSection = true };
            }

            var responses = m_deliveredItemResponseMapper.Map(itemResponse);

            List<NextItem> nextItemIdsList = GetItemIdList(itemRule);

            try
            {
                if (m_itemResponses.IsSatisfied(itemRule.Condition, responses))
                {
                    return new QuestionPickerResponse { NextItems = nextItemIdsList, IsItemGroup = nextItemIdsList.Count > 1, IsEndOfSection = !nextItemIdsList.Any() };
                }
            }
            catch (BranchingConditionEvaluationException branchingConditionEvaluationException)
            {
                // The evaluator has no item context, so the rule's item id is attached to the
                // exception before it is rethrown.
                branchingConditionEvaluationException.ItemId = itemRule.ItemId;
                throw;
            }

            if (!nextItemIdsList.Any())
            {
                return new QuestionPickerResponse { IsEndOfSection = true };
            }

            // The first next id becomes the current id, and the same response is evaluated again
            // against the rule resolved for it.
            return GetNextItem(itemResponse, nextItemIdsList.Select(a => a.ItemId).FirstOrDefault());
        }

        /// <summary>
        /// Turns a rule into the ids to present: its own item id when set, otherwise every
        /// non-empty id in its item group, in order. Example: an empty ItemId with a group of A,
        /// empty, B gives [A, B].
        /// </summary>
        private List<NextItem> GetItemIdList(BranchingItemRule itemRule)
        {
            List<NextItem> nextItems = new List<NextItem>();

            string itemId = itemRule.ItemId;

            if (string.IsNullOrEmpty(itemId))
            {
                if (itemRule.ItemGroup != null && itemRule.ItemGroup.Any())
                {
                    var allowableItems = itemRule.ItemGroup.ToList();
                    allowableItems.ForEach(a =>
                    {
                        if (!string.IsNullOrEmpty(a.ItemId))
                        {
                            nextItems.Add(new NextItem { ItemId = a.ItemId });
                        }
                    });
                }
            }
            else
            {
                nextItems.Add(new NextItem { ItemId = itemId });
            }

            return nextItems;
        }
    }
}
