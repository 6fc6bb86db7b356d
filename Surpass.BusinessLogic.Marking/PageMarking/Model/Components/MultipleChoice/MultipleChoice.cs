/*
 * Builds a multiple-choice question from component XML, marks the candidate's selections as a
 * ratio to the best available mark, and writes the outcome into XML and result report models. The
 * constructor reads the options, the optional selection limits and the combination groups.
 * InjectCandidateResponse then sets each option's selection, and ApplyRescoringRule may rewrite
 * correct flags, weights or groups. Mark then uses one of four schemes: combination, weighted
 * multi-response, weighted single selection, or proportion of correct options. Serialise calls
 * Mark, so it reflects whatever responses and rescoring were applied before it.
 */
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal;
using Surpass.BusinessLogic.Marking.Results;
using Surpass.BusinessLogic.Marking.Results.Model;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.BusinessLogic.Marking.Utility.CalculateHelpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.MultipleChoice
{
	internal class MultipleChoice : MarkableComponent
	{
		/// <summary>
		/// An attribute value of exactly "0" is treated like a missing attribute, so the matching
		/// selection limit stays null.
		/// </summary>
		private const int DefaultAttrValue = 0;

		public IList<MultipleChoiceItem> Items { get; internal set; }
		public List<CombinationMarkingGroup> CombinationGroups { get; internal set; }
		/// <summary>
		/// Both limits stay null unless the XML supplies a non-zero value. They are passed to the
		/// weighted total calculator and copied into the multiple response result model.
		/// </summary>
		private int? MaxNumberOfSelections { get; set; }
		private int? MinNumberOfSelections { get; set; }

		public MultipleChoice(XElement componentXml, XElement pageXmlFull)
			: base(componentXml)
		{
			// Items keep the document order of the "I" elements, and that order fixes the
			// exclusive option index used in weighted multi-response marking.
			Items = componentXml.Elements("I").Select(i => new MultipleChoiceItem(i, pageXmlFull)).ToList();
			if (componentXml.Attribute("numRequiredResponses") != null)
			{
				// The comparison is on the raw string, so numRequiredResponses="0" leaves the
				// minimum null, while "2" sets it to 2.
				if (componentXml.Attribute("numRequiredResponses").Value != DefaultAttrValue.ToString())
				{
					MinNumberOfSelections = componentXml.GetAttributeValue<int?>("numRequiredResponses", null);
				}
			}
			if (componentXml.Attribute("maS") != null)
			{
				if (componentXml.Attribute("maS").Value != DefaultAttrValue.ToString())
				{
					MaxNumberOfSelections = componentXml.GetAttributeValue<int?>("maS", null);
				}
			}

			// Combination Groups
			var markingnode = componentXml.Descendants("M").FirstOrDefault();
			// Without an "M" element CombinationGroups stays null, and Mark uses that null to skip
			// combination marking.
			if (markingnode == null)
				return;

			// Every CB element anywhere below the first M element becomes a group, in document
			// order.
			CombinationGroups = markingnode.Descendants("CB").Select(c =>
					new CombinationMarkingGroup(c)
	   		).ToList();
		}

		/// <summary>
		/// Writes a "c" element holding the id, the attempted flag, the freshly computed mark and
		/// the weight, followed by each item's own element.
		/// </summary>
		public override XElement Serialise()
		{
			var serialisedElement = new XElement("c");
			serialisedElement.Add(new XAttribute("id", this.Id));
			serialisedElement.Add(new XAttribute("ua", this.SerialiseBool(this.Attempted)));
			serialisedElement.Add(new XAttribute("um", this.Mark()));
			serialisedElement.Add(new XAttribute("wei", this.Weight));
			foreach (var child in this.Items)
			{
				serialisedElement.Add(child.Serialise());
			}
			return serialisedElement;
		}

		/// <summary>
		/// A selection scores only if it equals one group's option set exactly, and the first such
		/// group in list order wins. For example, with groups {1,3} mk=2 and {2} mk=4, selecting 1
		/// and 3 gives 2/4 = 0.5, while selecting 1, 2 and 3 matches no group and gives 0.
		/// </summary>
		private decimal MarkForCombinationMarking()
		{
			var mySelectedOptions = this.Items.Where(o => o.Selected).ToList();

			if (!mySelectedOptions.Any())
			{
				return decimal.Zero;
			}

			var maxMark = (decimal)this.CombinationGroups.Max(o => o.Mark);
			if (maxMark == decimal.Zero)
			{
				return decimal.Zero;
			}
			foreach (var cb in this.CombinationGroups)
			{
				int matchingOptions = default(int);
				foreach (var option in cb.Options)
				{
					if (mySelectedOptions.Where(o => o.Id == option.Id).Any())
					{
						matchingOptions++;
					}
				}
				// The count check rejects a selection that contains all of a group's options plus
				// extra ones.
				if (matchingOptions == cb.Options.Count && mySelectedOptions.Count() == cb.Options.Count())
				{
					return (decimal)cb.Mark / maxMark;
				}
			}
			return decimal.Zero;
		}

		public override decimal Mark()
		{
			// Combination groups take precedence over weights, and weights take precedence over
			// plain correct/incorrect marking.
			if (this.MarkingMethod == EMarkingMethod.NotMarked)
			{
				return decimal.Zero;
			}
			// if combinations exist we need to do some special calculations
			if (this.CombinationGroups != null)
			{
				// When groups exist but some item is weighted, the weighted multi-response scheme
				// is used and the groups are ignored for marking.
				if (!this.Items.Any(x => x.Weight.HasValue))
				{
					return this.MarkForCombinationMarking();
				}

				return this.MarkForMrqWeightedItems();
			}
			// if any of the items are weighted then we need to deal in an additional way
			if (this.Items.Any(x => x.Weight.HasValue))
			{
				return this.MarkForWeightedItems();
			}

			decimal result = 0.0m;

			//count the number of items that were selected as correct answers
			var selectedCount = this.Items.Where(s => s.Selected).Count();
			var availableCount = this.Items.Where(s => s.CorrectAnswer).Count();
			int correctAnswers = this.Items.Where(s => s.CorrectAnswer && s.Selected).Count();

			//if more items were selected than there are correct answers, mark it wrong.
			//This is for situations where the attributes are set to single select, but the html consists of checkboxes for multi-
			//select scenarios.
			if (selectedCount > availableCount)
			{
				correctAnswers = 0;
			}

			//calculate the mark, based on the number of correct choices selected.
			if (availableCount > 0)
			{
				// With 3 correct options, selecting 2 of them plus 1 wrong option gives 2/3,
				// because 3 selections do not exceed 3. Selecting 4 options zeroes the count
				// instead.
				result = ((decimal)correctAnswers / availableCount);
			}

			//final rules for allocating marks, based on method.
			
			//Partial marking
			//the method attribute = absolute, then we want to
			//have ALL or NO marks, therefore, the result needs
			//to be 1 or 0.
			if (this.MarkingMethod == EMarkingMethod.Absolute && result != 1)
			{
				result = 0;
			}

			return result;
		}

		/// <summary>
		/// Divides the single selected item's weight by the highest weight on any item. With
		/// weights 2, 5 and 10, selecting the item weighted 5 gives 5/10 = 0.5. Items without a
		/// weight are ignored by Max, and an unweighted selection scores 0.
		/// </summary>
		private decimal MarkForWeightedItems()
		{
			var maxWeight = 0;
			var maxWeightResult = this.Items.Max(x => x.Weight);
			if (maxWeightResult.HasValue)
			{
				maxWeight = maxWeightResult.Value;
			}

			if (maxWeight == 0) // division by 0 is bad
			{
				return decimal.Zero;
			}

			// could there be more than one seletion?
			var selectedItems = this.Items.Where(x => x.Selected).ToList();
			// When two or more items are selected, an exception is thrown instead of returning a
			// mark.
			if (selectedItems.Count > 1)
			{
				throw new NotImplementedException("Weighted item marking can only support single selections.");
			}

			var selectedItem = selectedItems.FirstOrDefault();
			if (selectedItem == null)
			{
				return decimal.Zero;
			}

			var myMark = selectedItem.Weight;
			if (!myMark.HasValue)
			{
				return decimal.Zero;
			}

			return ((decimal)myMark.Value) / maxWeight;
		}

		/// <summary>
		/// Divides the sum of the selected items' weights by a total worked out from all the
		/// weights and the selection limits. Selected items without a weight add nothing.
		/// </summary>
		private decimal MarkForMrqWeightedItems()
		{
			var selectedItems = this.Items.Where(x => x.Selected).ToList();

			if (!selectedItems.Any())
			{
				return decimal.Zero;
			}

			// The index counts only weighted items, so it can differ from the item's position in
			// Items. FindIndex gives -1 when no weighted item is exclusive.
			int exclusiveOptionIndex = this.Items
				.Where(x => x.Weight.HasValue)
				.ToList()
				.FindIndex(x => x.isExclusive);

			var totalMark = MRQWeightedTotalMarkCalculator.Calculate(this.Items.Where(x => x.Weight.HasValue).Select(x => x.Weight.Value), this.MaxNumberOfSelections, this.MinNumberOfSelections, exclusiveOptionIndex);
			// A zero total returns 0 rather than dividing by zero.
			if (totalMark == 0)
			{
				return decimal.Zero;
			}

			var selectedMark = selectedItems.Where(x => x.Weight.HasValue).Sum(x => x.Weight);
			if (!selectedMark.HasValue)
			{
				return decimal.Zero;
			}

			return ((decimal)selectedMark.Value) / totalMark;
		}

		public override void InjectCandidateResponse(XElement candidateXmlDoc)
		{
			foreach (MultipleChoiceItem choice in Items)
			{
				XElement candidateResponse =
					GetCorrespondingElementInCandidateXml(candidateXmlDoc, "I".ToLower(), "id", choice.Id);
				choice.InjectCandidateResponse(candidateResponse);
			}
		}

		public override bool Attempted
		{
			// A scanned response counts as an attempt even when nothing is selected, and this
			// value feeds the "ua" attribute.
			get { return Items.Any(o => o.Selected || o.HasScannedResponse); }
		}

		public override void ApplyRescoringRule(RescoringComponentRule rule)
		{
			// The rule is cast to each rule type in turn. The cast that does not fit yields null,
			// and that helper returns without changes. The combination rebuild always runs first.
			applyRescoringForCombinations(rule as RescoredCombinationInternalRule);

			// The branch depends on the weights held before rescoring, so a rule cannot move an
			// unweighted question onto the weighted path.
			if (this.Items.Any(x => x.Weight.HasValue))
			{
				this.applyRescoringForWeighted(rule as RescoredMultipleChoiceInternalRule);
				return;
			}

			this.applyRescoringForStandardMcq(rule as RescoredMultipleChoiceInternalRule);
		}

		private void applyRescoringForStandardMcq(RescoredMultipleChoiceInternalRule rule)
		{
			if (rule == null)
			{
				return;
			}

			foreach (var myMultipleChoiceItem in this.Items)
			{
				// An item is correct only if the rule lists its id with CorrectAnswer set, so
				// items the rule omits become incorrect.
				var itemCorrect = rule.AnswerOptions.Any(answerOption => answerOption.Id == myMultipleChoiceItem.Id && answerOption.CorrectAnswer);
				myMultipleChoiceItem.CorrectAnswer = itemCorrect;
			}
		}

		private void applyRescoringForWeighted(RescoredMultipleChoiceInternalRule rule)
		{
			if (rule == null)
			{
				return;
			}

			foreach (var myMultipleChoiceItem in this.Items)
			{
				// All correct flags are cleared, and only the weights of listed items change. If
				// the rule lists an id more than once, the last entry wins, and unlisted items
				// keep their old weight.
				myMultipleChoiceItem.CorrectAnswer = false;

				foreach (var rescoredAnswerOptionInternal in rule.AnswerOptions.Where(answerOption => answerOption.Id == myMultipleChoiceItem.Id))
				{
					myMultipleChoiceItem.Weight = rescoredAnswerOptionInternal.Weight;
				}
			}
		}

		private void applyRescoringForCombinations(RescoredCombinationInternalRule rule)
		{
			if (rule == null)
			{
				return;
			}

			//clearing all existing combination groups, and rebuild them from the rule
			CombinationGroups = new List<CombinationMarkingGroup>();
			foreach (var rescoredCombination in rule.Combinations)
			{
				//<CB mk="2"><OPT id="3" /><OPT id="1" /></CB>
				XElement cbXml = new XElement("CB", new XAttribute("mk", rescoredCombination.Mark));
				foreach (var rescoredAnswerOption in rescoredCombination.AnswerOptions)
				{
					cbXml.Add(new XElement("OPT", new XAttribute("id", rescoredAnswerOption.Id)));
				}

				CombinationGroups.Add(new CombinationMarkingGroup(cbXml));
			}

		}

		public override void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark)
		{
			// Survey types reuse the question builders with EItemType.Survey, and any other item
			// type adds nothing to the model.
			switch (page.FindItemType())
			{
				case EItemTypeKey.MultipleChoice:
					model.MultipleChoiceModel.Add(CreateMultipleChoiceResultModel(page.Id, mark, this, totalMark, EItemType.Question));
					break;
				case EItemTypeKey.EitherOr:
					model.EitherOrModel.Add(CreateEitherOrQuestionResultModel(page.Id, mark, this, totalMark, EItemType.Question));
					break;
				case EItemTypeKey.MultipleResponse:
					model.MultipleResponseModel.Add(CreateMultipleResponseResultModel(page.Id, mark, this, totalMark, EItemType.Question));
					break;
				case EItemTypeKey.MultipleChoiceSurvey:
					model.MultipleChoiceModel.Add(CreateMultipleChoiceResultModel(page.Id, mark, this, totalMark, EItemType.Survey));
					break;
				case EItemTypeKey.MultipleResponseSurvey:
					model.MultipleResponseModel.Add(CreateMultipleResponseResultModel(page.Id, mark, this, totalMark, EItemType.Survey));
					break;
			}
		}

		private MultipleChoiceResultModel CreateMultipleChoiceResultModel(string pageId, decimal userMark, MultipleChoice item,
			decimal totalMark, EItemType type)
		{
			var result = new MultipleChoiceResultModel();
			SetBaseModelSettings(pageId, userMark, item, result, totalMark, type);
			SetMultipleChoiceSettings(item, result);
			return result;
		}

		private MultipleResponseResultModel CreateMultipleResponseResultModel(string pageId, decimal userMark, MultipleChoice item,
			decimal totalMark, EItemType type)
		{
			var result = new MultipleResponseResultModel();
			SetBaseModelSettings(pageId, userMark, item, result, totalMark, type);
			SetMultipleChoiceSettings(item, result);
			SetMultipleResponseSettings(item, result);
			return result;
		}

		private EitherOrQuestionResultModel CreateEitherOrQuestionResultModel(string pageId, decimal userMark, MultipleChoice item,
			decimal totalMark, EItemType type)
		{
			var result = new EitherOrQuestionResultModel();
			SetBaseModelSettings(pageId, userMark, item, result, totalMark, type);
			SetEitherOrSettings(item, result);
			return result;
		}

		private static void SetMultipleChoiceSettings(MultipleChoice item, MultipleChoiceResultModel result)
		{
			// Weighted options report Correct as null because their weight decides the mark.
			// Convert.ToInt32 throws a FormatException on a non-numeric option id.
			result.OptionList = item.Items.Select(option => new OptionsResultModel { Id = Convert.ToInt32(option.Id), Label = option.AssociateCharacter, Correct = option.Weight == null ? (bool?)option.CorrectAnswer : null, Selected = option.Selected, WeightedMark = option.Weight, HtmlText = option.HtmlText, CustomLabel = option.CustomLabel, RequiresExtraInfo = option.RequiresExtraInfo, ExtraInfo = option.ExtraInfo, ExtraInfoLabel = option.ExtraInfoLabel, ExclusiveOption = option.isExclusive }).ToList();
		}

		private static void SetMultipleResponseSettings(MultipleChoice item, MultipleResponseResultModel result)
		{
			// This reads result.OptionList, so SetMultipleChoiceSettings must run first, as
			// CreateMultipleResponseResultModel does.
			var selectedOptionsIds = result.OptionList.Where(i => i.Selected).Select(j => j.Id).OrderBy(k => k).ToList();
			result.Combinations = new List<MultipleResponseCombinationsResultModel>();

			result.PartialMarks = item.PartialMarks;
			result.MaxNumberOfSelections = item.MaxNumberOfSelections;
			result.MinNumberOfSelections = item.MinNumberOfSelections;

			if (item.CombinationGroups != null)
			{
				foreach (CombinationMarkingGroup combination in item.CombinationGroups)
				{
					var modelCombination = new MultipleResponseCombinationsResultModel();
					modelCombination.Mark = combination.Mark;
					modelCombination.Options = new List<OptionDetailModel>();
					foreach (CombinationMarkingOption combOption in combination.Options)
					{
						modelCombination.Options.Add(new OptionDetailModel() { Id = Convert.ToInt32(combOption.Id) });
					}

					// A group is flagged Selected when its sorted ids equal the sorted selected
					// ids. For example, group {3,1} matches selection {1,3}, but {1,2,3} does not.
					modelCombination.Selected = modelCombination.Options.Select(j => j.Id).OrderBy(i => i).ToList().SequenceEqual(selectedOptionsIds);
					result.Combinations.Add(modelCombination);
				}
			}
		}

		private static void SetEitherOrSettings(MultipleChoice item, EitherOrQuestionResultModel result)
		{
			// Either-or options carry only id, correctness, selection, text and label, with no
			// weight or extra-info fields.
			result.OptionList = item.Items.Select(option => new EitherOrOptionsResultModel { Id = Convert.ToInt32(option.Id), Correct = option.CorrectAnswer, Selected = option.Selected, HtmlText = option.HtmlText, Label = option.AssociateCharacter }).ToList();
		}
	}
}
