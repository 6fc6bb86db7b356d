/*
 * Decides which kind of question picker an exam section needs and packages its starting data. An
 * adaptive section gets an Adaptive info with no initial data. A branching section has its
 * branching XML deserialised, the rule set for its SectionId picked out, and each item rule's
 * condition syntax checked, and that rule set is then cast to T as initial data. A section that is
 * neither gets null. Each configuration problem in the branching path raises an exception that
 * carries the branching XML.
 */
using System;
using System.Linq;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Utility.Xml.XmlSeralisation;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Branching.Models;
using Surpass.BusinessLogic.QuestionPicker.Branching.Conditions;
using Surpass.BusinessLogic.QuestionPicker.Framework.Enums;

namespace Surpass.BusinessLogic.QuestionPicker.Framework.Mappers
{
    /// <summary>
    /// T is the initial data type the caller asks for. In the branching case the section rule
    /// object must be castable to T, or a QuestionPickerException results.
    /// </summary>
    internal class QuestionPickerInfoMapper<T> : IQuestionPickerInfoMapper<T>
        where T : class
    {
        /// <summary>
        /// Maps a given IExamSection into a QuestionPickerInfo. This QuestionPickerInfo is passed on to the
        /// QuestionPickerFactory to retrieve a concrete question picker instance. The behaviour of which would be
        /// determined by the QuestionPickerType as set in this method.
        /// </summary>
        /// <param name="examSection"></param>
        /// <returns>An IQuestionPickerInfo instance initialised with the relevant type of Question Picker.</returns>
        public IQuestionPickerInfo<T> MapFrom(IExamSection examSection)
        {
            if (examSection == null)
            {
                throw new ArgumentNullException(nameof(examSection));
            }

            // branching combined with adaptive is not supported
            if (examSection.IsBranching && examSection.IsAdaptive)
            {
                // This test must come before the adaptive branch below. Otherwise a section
                // flagged both ways would quietly be treated as adaptive.
                throw new ArgumentException($"Item selection algorithm including adaptive per threshold have been deprecated.");
            }

            // adaptive algorithm configured
            if (examSection.IsAdaptive)
            {
                return new QuestionPickerInfo<T>()
                {
                    QuestionPickerType = EQuestionPickerType.Adaptive
                };
            }

            if (examSection.IsBranching)
            {
                // either ExtendedData or BranchingXmlData attribute is null
                if (examSection.ExtendedData == null)
                {
                    // ExtendedData is required only here, because adaptive sections have already
                    // returned without reading it.
                    throw new ArgumentException($"{nameof(examSection.ExtendedData)} within { nameof(examSection)} configuration cannot be null.");
                }

                var branchingXmlData = examSection.ExtendedData.BranchingXMLData;

                // Whitespace-only XML is treated the same as missing XML, and the blank value is
                // still attached to the exception.
                if (string.IsNullOrWhiteSpace(branchingXmlData))
                {
                    throw new InvalidBranchingXmlException($"No branching rules configuration has been provided for the current exam section.")
                    {
                        BranchingRulesXml = branchingXmlData
                    };
                }

                // XML Serialise Branching XML to BranchingSection POCO
                IBranchingSection branchingSectionRulesModel;

                // Only InvalidOperationException from deserialisation is turned into
                // InvalidBranchingXmlException; any other exception type passes through unchanged.
                try
                {
                    branchingSectionRulesModel = XmlSerialisation.Deserialize<BranchingSection>(branchingXmlData);
                }
                catch (InvalidOperationException ex)
                {
                    throw new InvalidBranchingXmlException("Invalid branching XML configuration.", ex)
                    {
                        BranchingRulesXml = branchingXmlData
                    };
                }

                if (branchingSectionRulesModel == null || branchingSectionRulesModel.BranchingSectionRules == null)
                {
                    throw new InvalidBranchingXmlException("No branching rules have been configured in branching XML configuration.")
                    {
                        BranchingRulesXml = branchingXmlData
                    };
                }

                // The first rule set whose SectionId matches is used, so later sets with the same
                // id are never read. For example, section "S2" with sets for "S1" and "S2" yields
                // the "S2" set.
                var currentSectionBranchingRules = branchingSectionRulesModel.BranchingSectionRules
                    .FirstOrDefault(bsr => bsr.SectionId == examSection.SectionId);
                if (currentSectionBranchingRules == null)
                {
                    throw new InvalidBranchingXmlException(
                                $"No branching rules have been configured in branching XML configuration for the current section with {nameof(examSection.SectionId)} = \"{examSection.SectionId}\".")
                    {
                        BranchingRulesXml = branchingXmlData
                    };
                }

                // validate Branching Rules to  ensure conditions have proper syntaxes
                // validate ItemRules in current section rule
                var currentSectionItemRules = currentSectionBranchingRules.ItemRules;
                // All conditions are checked before any picker info is returned. The first invalid
                // one stops the loop, and its ItemId and Condition are carried on the exception.
                foreach (var itemRule in currentSectionItemRules)
                {
                    if (!GetResponseCondition.CheckConditionSyntaxIsValid(itemRule.Condition))
                    {
                        throw new InvalidBranchingConditionException("Branching Item rule condition is of invalid syntax.")
                        {
                            ItemId = itemRule.ItemId,
                            Condition = itemRule.Condition,
                            BranchingRulesXml = branchingXmlData
                        };
                    }
                }

                var questionPickerType = EQuestionPickerType.Branching;
                // The cast to T is the only thing inside the try, so an InvalidCastException here
                // means T does not fit the section rule type.
                try
                {
                    // extract rule for current section
                    return new QuestionPickerInfo<T>()
                    {
                        QuestionPickerType = questionPickerType,
                        QuestionPickerInitialData = (T)currentSectionBranchingRules
                    };
                }
                catch (InvalidCastException ex)
                {
                    throw new QuestionPickerException("Given question picker options are invalid.", ex)
                    {
                        QuestionPickerType = questionPickerType
                    };
                }
            }

            // A section that is neither adaptive nor branching maps to null.
            return null;
        }
    }
}
