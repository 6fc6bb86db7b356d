/*
 * Works out which question picker an exam section needs and the data it starts from. Adaptive
 * sections return at once with no initial data. For branching sections the XML is deserialised,
 * this section's rules are found and every item condition is validated before the rules are
 * returned as initial data. Sections with neither flag give null, and each invalid branching input
 * throws an exception that carries the XML involved.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Mappers
{
    using System;
    using System.Linq;
    using Branching.Conditions;
    using Branching.Interfaces;
    using Branching.Models;
    using Common.Utility.Xml.XmlSeralisation;
    using Enums;
    using Interfaces;
    using Models;

    internal class QuestionPickerInfoMapper<T> : IQuestionPickerInfoMapper<T> where T : class
    {
        public IQuestionPickerInfo<T> MapFrom(IExamSection inputSource)
        {
            if (inputSource == null)
            {
                throw new ArgumentNullException(nameof(inputSource));
            }

            // The two flags are exclusive, so having both set is rejected before either branch is
            // taken.
            if (inputSource.IsBranching && inputSource.IsAdaptive)
            {
                throw new ArgumentException("It's not allowed to have section with Branching and Adaptive marker at same time");
            }

            var questionPickerType = EQuestionPickerType.Unknown;

            // Adaptive is checked first and does not need ExtendedData.
            if (inputSource.IsAdaptive)
            {
                questionPickerType = EQuestionPickerType.Adaptive;

                return new QuestionPickerInfo<T>
                {
                    QuestionPickerType = questionPickerType,
                };
            }            

            if (inputSource.IsBranching)
            {
                if (inputSource.ExtendedData == null)
                {
                    throw new ArgumentException("inputSource.Extended data cannot be null.");
                }

                var xmlRules = inputSource.ExtendedData.BranchingXMLData;

                // Null, empty or whitespace-only XML throws, with the XML value attached to the
                // exception.
                if (string.IsNullOrWhiteSpace(xmlRules))
                {
                    throw new InvalidBranchingXmlException("BranchingXmlData in exam section was null or empty.")
                    {
                        BranchingRulesXml = xmlRules
                    };
                }

                IBranchingSection branchingSectionRules;

                try
                {
                    // Deserialisation failures arrive as InvalidOperationException and are
                    // rethrown as InvalidBranchingXmlException with the XML attached.
                    branchingSectionRules = XmlSerialisation.Deserialize<BranchingSection>(xmlRules);
                }
                catch (InvalidOperationException ex)
                {
                    throw new InvalidBranchingXmlException("Error deserializing branching XML data", ex)
                    {
                        BranchingRulesXml = xmlRules
                    };
                }

                // A document that parses but has no rules array is also treated as invalid.
                if (branchingSectionRules == null || branchingSectionRules.BranchingSectionRules == null)
                {
                    throw new InvalidBranchingXmlException("No branching section rules found in xml")
                    {
                        BranchingRulesXml = xmlRules
                    };
                }

                // If several entries share the section id, the first one is used.
                IBranchingSectionRules rules = branchingSectionRules.BranchingSectionRules
                    .FirstOrDefault(x => x.SectionId == inputSource.SectionId);

                if (rules == null)
                {
                    throw new InvalidBranchingXmlException($"No branching rules found for section Id {inputSource.SectionId}")
                    {
                        BranchingRulesXml = xmlRules
                    };
                }

                // The whole rule set is rejected at the first invalid condition, and the exception
                // names that rule's item id and condition.
                foreach (var rule in rules.ItemRules)
                {
                    if (!GetResponseCondition.Validate(rule.Condition))
                    {
                        throw new InvalidBranchingConditionException("Invalid condition string in Branching xml.")
                        {
                            ItemId = rule.ItemId,
                            Condition = rule.Condition,
                            BranchingRulesXml = xmlRules
                        };
                    }
                }

                questionPickerType = EQuestionPickerType.Branching;              

                try
                {
                    // With T as object, as the factory uses it, this cast always succeeds. A T
                    // that the rules cannot convert to throws InvalidCastException, which is
                    // rethrown below as a QuestionPickerException.
                    return new QuestionPickerInfo<T>
                    {
                        QuestionPickerType = questionPickerType,
                        QuestionPickerInitialData = (T)(object)rules
                    };

                }
                catch (InvalidCastException ex)
                {
                    throw new QuestionPickerException("Unexpected input data type for QuestionPickerType. See inner exception for more detail.", ex)
                    {
                        QuestionPickerType = questionPickerType
                    };
                }
            }          

            // Neither flag is set, so null is returned, and the factory turns this into a
            // QuestionPickerException.
            return null;
        }
    }
}
