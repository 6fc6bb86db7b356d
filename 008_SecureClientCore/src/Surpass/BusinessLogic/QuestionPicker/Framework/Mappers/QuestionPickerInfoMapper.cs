/*
 * Validates an exam section and works out which picker it needs. The two flags decide the case:
 * adaptive only gives AdaptiveAlgorithm with no initial data, and adaptive plus branching gives
 * BranchingAlgorithm. Branching without adaptive throws, and neither flag returns null, which the
 * factory turns into an exception. For branching, the XML is deserialised, the rule set matching
 * SectionId is picked, and every item condition is checked. That rule set then becomes the initial
 * data. Each failure raises an exception carrying the raw XML for diagnosis.
 */
using System;
using System.Linq;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request;
using Surpass.BusinessLogic.QuestionPicker.Branching.Conditions;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Branching.Models;
using Surpass.BusinessLogic.QuestionPicker.Framework.Enums;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Utility.Xml.XmlSeralisation;

namespace Surpass.BusinessLogic.QuestionPicker.Framework.Mappers
{
	internal class QuestionPickerInfoMapper<T> : IQuestionPickerInfoMapper<T> where T : class
	{
		public IQuestionPickerInfo<T> MapFrom(IExamSection inputSource)
		{
			if (inputSource == null)
			{
				throw new ArgumentNullException(nameof(inputSource));
			}

			// Custom rules have a priority over all other question pickers
			if (inputSource.IsBranching)
			{
				// For example, IsBranching=true with IsAdaptive=false stops here, so branching is
				// only ever layered on an adaptive section.
				if (!inputSource.IsAdaptive)
				{
					throw new ArgumentException("Section data has to represent an adaptive section to be able to use the Branching Algorithm");
				}
			}
			
			if (inputSource.IsAdaptive && !inputSource.IsBranching)
			{
				return new QuestionPickerInfo<T>
				{
					QuestionPickerType = EQuestionPickerType.AdaptiveAlgorithm
				};
			}
			
			if (inputSource.IsBranching)
			{
				if (inputSource.ExtendedData == null)
				{
					throw new ArgumentException("Section data has to contain all rules as XML text to be able to use the Branching Algorithm");
				}
				
				var branchingXmlString = inputSource.ExtendedData.BranchingXMLData;

				// Null, empty or whitespace-only text is rejected before parsing, so the
				// deserialiser never sees it.
				if (string.IsNullOrWhiteSpace(branchingXmlString))
				{
					throw new InvalidBranchingXmlException("Section data has to contain all rules as XML text to be able to use the Branching Algorithm")
					{
						BranchingRulesXml = branchingXmlString
					};
				}

				IBranchingSection branchingXml;
				try
				{
					branchingXml = XmlSerialisation.Deserialize<BranchingSection>(branchingXmlString);
				}
				catch (InvalidOperationException ioex)
				{
					// A parse failure is rewrapped with the original text attached, and the inner
					// exception is preserved.
					throw new InvalidBranchingXmlException("Invalid Branching Rules XML Format", ioex)
					{
						BranchingRulesXml = branchingXmlString
					};
				}
				
				if (branchingXml == null || branchingXml.BranchingSectionRules == null)
				{
					throw new InvalidBranchingXmlException("Invalid Branching Rules XML Format")
					{
						BranchingRulesXml = branchingXmlString
					};
				}
				
				// If several rule sets share the same SectionId, only the first one in document
				// order is used.
				var branchingXmlSectionRules = branchingXml.BranchingSectionRules
					.FirstOrDefault(c => c.SectionId == inputSource.SectionId);
                
				if (branchingXmlSectionRules == null)
				{
					throw new InvalidBranchingXmlException($"No Branching Rules exist for Section with ID {inputSource.SectionId}")
					{
						BranchingRulesXml = branchingXmlString
					};
				}

				foreach (var branchingItemRule in branchingXmlSectionRules.ItemRules)
				{
					// Every condition is validated here, so a malformed one is reported with its
					// item ID before any picker is built.
					var isValid = GetResponseCondition.Validate(branchingItemRule.Condition);

					if (!isValid)
					{
						throw new InvalidBranchingConditionException("Invalid Branching Condition")
						{
							ItemId = branchingItemRule.ItemId,
							Condition = branchingItemRule.Condition,
							BranchingRulesXml = branchingXmlString
						};
					}
				}
				
				var questionPickerType = EQuestionPickerType.BranchingAlgorithm;

				try
				{
					// The double cast through object lets the concrete rules type convert to the
					// generic T; it throws InvalidCastException when T cannot hold it.
					return new QuestionPickerInfo<T>
					{
						QuestionPickerType = questionPickerType,
						QuestionPickerInitialData = (T)(object) branchingXmlSectionRules
					};
				}
				catch (InvalidCastException e)
				{
					throw new QuestionPickerException("Invalid Initial Data Type Set", e)
					{
						QuestionPickerType = questionPickerType
					};
				}
			}

			// Reached only when neither IsAdaptive nor IsBranching is set.
			return null;
		}
	}
}
