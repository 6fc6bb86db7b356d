/*
 * Translates a public page rescoring rule into the internal rule tree for the page given at
 * construction, and in doing so may also change that page's multiple choice component. Convert
 * first validates the item id, the version and that the first scene holds exactly one multiple
 * choice component, then builds one scene rule. A multiple choice rule becomes option correctness
 * or weights. A combination rule with one combination becomes a standard multiple choice rule, and
 * one with several stays a combination rule. Rule options are linked to component options by
 * comparing each label with the option's associate character.
 */
using Surpass.BusinessLogic.Marking.PageMarking.Model;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Components.MultipleChoice;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Interfaces;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.MultipleChoice;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Surpass.BusinessLogic.Marking.PageMarking.Rescoring
{
    internal class PageRuleTranslator
    {
        /// <summary>
        /// Compared in its string form with Convert's itemType argument; a match forces weighted
        /// handling.
        /// </summary>
        private const int WeightedMultipleChoiceQuestionType = 3;

        /// <summary>
        /// Page whose scenes are read, and whose multiple choice component may be modified, by each
        /// conversion.
        /// </summary>
        private readonly Page m_page;

        public PageRuleTranslator(Page page)
        {
            m_page = page;
        }

        /// <summary>
        /// Returns a rule with exactly one scene rule. For multiple choice or combination input it
        /// has one component rule; for any other subtype its component rules stay null. Validation
        /// runs first and throws before any page state is touched.
        /// </summary>
        public RescoredPageRuleInternal Convert(RescoredPageRule rescoredPageRule, string itemType= null)
        {
            validatePageRules(rescoredPageRule);
            RescoredPageRuleInternal pageRuleInternal = new RescoredPageRuleInternal();
            // The scene id comes from the first scene that has any components.
            RescoredSceneRule sceneRuleInternal = new RescoredSceneRule { Id = findSceneWhichContainsMarkableComppnent(m_page.Scenes).Id };
            pageRuleInternal.ItemId = rescoredPageRule.ItemId;
            pageRuleInternal.ItemVersion = rescoredPageRule.ItemVersion;
            pageRuleInternal.ScenesRule = new RescoredSceneRule[] { sceneRuleInternal };
            if (rescoredPageRule is RescoredMultipleChoiceRule)
            {
                RescoredMultipleChoiceInternalRule rescoredMultipleChoiceInternalRule = getRescoredMultipleChoiceInternalRule(rescoredPageRule, itemType);
                sceneRuleInternal.RescoringComponentRule = new RescoredMultipleChoiceInternalRule[] { rescoredMultipleChoiceInternalRule };
            }
            else if (rescoredPageRule is RescoredCombinationMarkRule)
            {
                // With exactly one combination, its options become the correct options of a
                // standard rule; otherwise the combinations are passed on.
                if ((rescoredPageRule as RescoredCombinationMarkRule).Combinations.Count == 1)
                {
                    RescoredMultipleChoiceInternalRule standardFromCombination = convertToStandardFromCombination(rescoredPageRule);
                    sceneRuleInternal.RescoringComponentRule = new RescoredMultipleChoiceInternalRule[] { standardFromCombination };
                }
                else
                {
                    RescoredCombinationInternalRule rescoredMultipleChoiceInternalRule = getRescoredCombinationInternalRule(rescoredPageRule);
                    sceneRuleInternal.RescoringComponentRule = new RescoredCombinationInternalRule[] { rescoredMultipleChoiceInternalRule };
                }
            }
            return pageRuleInternal;
        }

        /// <summary>
        /// Returns null when no scene has components.
        /// </summary>
        private Scene findSceneWhichContainsMarkableComppnent(IEnumerable<Scene> scenes)
        {
            return scenes.Where(scene => scene.Components.Count > 0).FirstOrDefault();
        }

        /// <summary>
        /// Throws a plain Exception at the first failed check, in order: item id, version, then a
        /// multiple choice count in the first scene other than one.
        /// </summary>
        private void validatePageRules(IRescoredPageRule rescoredPageRule)
        {
            if (rescoredPageRule.ItemId != m_page.Id)
            {
                throw new Exception(string.Format("page id {0} & rescore rule item id {1} does not match", rescoredPageRule.ItemId, m_page.Id));
            }
            if (rescoredPageRule.ItemVersion != m_page.Version)
            {
                throw new Exception(string.Format("page version {0} & rescore rule item version {1} does not match", m_page.Version, rescoredPageRule.ItemVersion));
            }
            if (MultipleChoiceComponentCount > 1)
            {
                throw new Exception("Page contains multiple multiple choice components");
            }
            if (MultipleChoiceComponentCount < 1)
            {
                throw new Exception("Only type 10 questions are supported for rescoring at page level");
            }
        }

        /// <summary>
        /// The component and the rule must have the same number of options, but labels are not
        /// cross-checked, so a rule option matching no component option keeps a null Id. Example:
        /// marks 1, 0, 0 for A, B, C give one non-zero mark, so unless itemType is "3" the rule is
        /// unweighted and only A is correct.
        /// </summary>
        private RescoredMultipleChoiceInternalRule getRescoredMultipleChoiceInternalRule(IRescoredPageRule rescoredPageRule, string itemType = null)
        {
            var informationItems = FirstOrDefaultMultipleChoiceComponent.Items;
            var reScoringOptions = (rescoredPageRule as RescoredMultipleChoiceRule).AnswerOptions;
            if (informationItems.Count != reScoringOptions.Count)
            {
                throw new Exception("Multiplechoice question options and rescoring rule options does not match");
            }
            var internalRescoringOptions = getRescoredOptionsInternal(reScoringOptions);
            var isWeighted = isQuestionWeightedType(internalRescoringOptions) || itemType == WeightedMultipleChoiceQuestionType.ToString();
            foreach (var informationItem in informationItems)
            {
                setOptionProperties(internalRescoringOptions, informationItem, isWeighted);
            }
            return new RescoredMultipleChoiceInternalRule()
            {
                Id = FirstOrDefaultMultipleChoiceComponent.Id,
                AnswerOptions = internalRescoringOptions
            };
        }

        /// <summary>
        /// For each rule option whose label equals this component option's associate character,
        /// copies the component id onto it. Weighted: pushes the rule weight onto the component
        /// option. Unweighted: turns the weight into a correct flag and clears it, so weight 2
        /// gives true and 0 gives false.
        /// </summary>
        private void setOptionProperties(List<RescoredAnswerOptionInternal> internalRescoringOptions, MultipleChoiceItem itemOption, bool isWeighted)
        {
            foreach (var rescoredOption in internalRescoringOptions.Where(answerOption => answerOption.AssociatedCharacter == itemOption.AssociateCharacter))
            {
                rescoredOption.Id = itemOption.Id;
                if (isWeighted)
                {
                    // This writes to the page's component option, not to the rule.
                    itemOption.Weight = rescoredOption.Weight;
                }
                else
                {
                    rescoredOption.CorrectAnswer = rescoredOption.Weight > 0 ? true : false;
                    rescoredOption.Weight = null;
                }
            }
        }

        /// <summary>
        /// Copies label to AssociatedCharacter and mark to Weight; Id and CorrectAnswer are filled
        /// later by setOptionProperties.
        /// </summary>
        private List<RescoredAnswerOptionInternal> getRescoredOptionsInternal(List<RescoredAnswerOption> reScoringOptions)
        {
            var rescoredAnswerOptions = new List<RescoredAnswerOptionInternal>();
            foreach (var rescoredOption in reScoringOptions)
            {
                rescoredAnswerOptions.Add(new RescoredAnswerOptionInternal
                {
                    AssociatedCharacter = rescoredOption.Label,
                    Weight = rescoredOption.Mark
                });
            }
            return rescoredAnswerOptions;
        }

        /// <summary>
        /// Unweighted only when exactly one option has a non-zero weight. Example: marks 1, 0, 0
        /// count 1, so false; marks 2, 1, 0 count 2 and all zeros count 0, both true.
        /// </summary>
        private bool isQuestionWeightedType(List<RescoredAnswerOptionInternal> internalRescoringOptions)
        {
            return (internalRescoringOptions.Count(option => option.Weight != null && option.Weight != 0) == 1) ? false : true;
        }

        /// <summary>
        /// Writes component option ids straight onto the caller's RescoredAnswerOption objects and
        /// places the caller's own list in the result, so both share later changes.
        /// </summary>
        private RescoredCombinationInternalRule getRescoredCombinationInternalRule(IRescoredPageRule rescoredPageRule)
        {
            var informationItems = FirstOrDefaultMultipleChoiceComponent.Items;
            var combinations = (rescoredPageRule as RescoredCombinationMarkRule).Combinations;
            if (combinations == null)
            {
                return null;
            }

            foreach (var informationItem in informationItems)
            {
                foreach (var combination in combinations)
                {
                    foreach (var option in combination.AnswerOptions)
                    {
                        if (option.Label == informationItem.AssociateCharacter)
                        {
                            option.Id = informationItem.Id;
                        }
                    }
                }
            }
            return new RescoredCombinationInternalRule()
            {
                Id = FirstOrDefaultMultipleChoiceComponent.Id,
                Combinations = combinations
            };
        }

        /// <summary>
        /// Marks every option of the only combination correct. On the page's component itself, it
        /// clears the combination groups and sets the marking method. Example: combination A, C
        /// with OnlyAwardIfAllCorrect true gives correct A and C with Absolute; false gives
        /// Cumulative.
        /// </summary>
        private RescoredMultipleChoiceInternalRule convertToStandardFromCombination(IRescoredPageRule rescoredPageRule)
        {
            var multipleChoiceComponent = FirstOrDefaultMultipleChoiceComponent;
            multipleChoiceComponent.CombinationGroups = null;
            var informationItems = multipleChoiceComponent.Items;
            var combinations = (rescoredPageRule as RescoredCombinationMarkRule).Combinations;
            bool onlyAwardIfAllCorrect = (rescoredPageRule as RescoredCombinationMarkRule).OnlyAwardIfAllCorrect;
            // Only index 0 is read; Convert calls this only when the list holds exactly one
            // combination.
            var rescoredAnswerOptions = combinations[0].AnswerOptions.Select(answerOption => new RescoredAnswerOptionInternal()
            {
                AssociatedCharacter = answerOption.Label,
                CorrectAnswer = true
            }).ToList();
            if (onlyAwardIfAllCorrect)
            {
                multipleChoiceComponent.MarkingMethod = EMarkingMethod.Absolute;
            }
            else
            {
                multipleChoiceComponent.MarkingMethod = EMarkingMethod.Cumulative;
            }
            // An option whose label matches no component option keeps a null Id.
            foreach (var informationItem in informationItems)
            {
                foreach (var option in rescoredAnswerOptions)
                {
                    if (option.AssociatedCharacter == informationItem.AssociateCharacter)
                    {
                        option.Id = informationItem.Id;
                    }
                }
            }
            return new RescoredMultipleChoiceInternalRule()
            {
                Id = FirstOrDefaultMultipleChoiceComponent.Id,
                AnswerOptions = rescoredAnswerOptions
            };
        }

        /// <summary>
        /// Gets the multiple choice component count.
        /// </summary>
        /// <value>
        /// The multiple choice component count.
        /// </value>
        public int MultipleChoiceComponentCount
        {
            // Looks only at the first scene; a page with no scenes makes this throw.
            get
            {
                return m_page.Scenes.FirstOrDefault().Components.OfType<BusinessLogic.Marking.PageMarking.Model.Components.MultipleChoice.MultipleChoice>().Count();
            }
        }

        /// <summary>
        /// Returns first multiple choice component.
        /// </summary>
        /// <value>
        /// First multiple choice component.
        /// </value>
        public BusinessLogic.Marking.PageMarking.Model.Components.MultipleChoice.MultipleChoice
            FirstOrDefaultMultipleChoiceComponent
        {
            // Same first-scene lookup as the count. Null when that scene has no multiple choice
            // component, which validatePageRules rules out before Convert uses it.
            get
            {
                return m_page.Scenes.FirstOrDefault()
                                .Components.OfType<BusinessLogic.Marking.PageMarking.Model.Components.MultipleChoice.MultipleChoice>()
                                .FirstOrDefault();
            }
        }
    }
}
