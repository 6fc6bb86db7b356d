/*
 * Builds the question picker for an exam section. QuestionPickerInfoMapper first decides the type
 * and, for branching, finds the section's rules. The switch then constructs a
 * BranchingAlgorithmController from those rules, or an AdaptiveAlgorithmController with a new
 * communication object. An unrecognised section type, or initial data of the wrong type, surfaces
 * as a QuestionPickerException.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Factory
{  
    using System;
    using Adaptive;
    using Adaptive.Infrastructure;
    using Branching;
    using Branching.Conditions;
    using Branching.Interfaces;
    using Branching.Utility;
    using Enums;
    using Interfaces;
    using Mappers;
    using Models;

    internal class QuestionPickerFactory : IQuestionPickerFactory
    {
        private readonly IQuestionPickerInfoMapper<object> m_questionPickerInfoMapper;

        public QuestionPickerFactory()
        {
            m_questionPickerInfoMapper = new QuestionPickerInfoMapper<object>();
        }

        public IQuestionPickerService CreateQuestionPicker(IExamSection inputSource)
        {
            var questionPickerInfo = m_questionPickerInfoMapper.MapFrom(inputSource);

            // The mapper returns null when the section is flagged neither adaptive nor branching.
            if (questionPickerInfo == null)
            {
                throw new QuestionPickerException("Could not determine QuestionPickerType from inputSource.");
            }

            IQuestionPickerService questionPicker;

            try
            {
                switch (questionPickerInfo.QuestionPickerType)
                {
                    case EQuestionPickerType.Branching:
                        // The mapper types the initial data as object, so it is cast back to the
                        // section rules here. A mismatch lands in the catch below, which records
                        // the picker type on the thrown exception.
                        questionPicker = new BranchingAlgorithmController(
                            (IBranchingSectionRules)(dynamic)questionPickerInfo.QuestionPickerInitialData, new GetResponseCondition(), new DeliveredItemResponseMapper());
                        break;
                    case EQuestionPickerType.Adaptive:
                        // Adaptive needs no initial data, because the engine URL and the request
                        // arrive later as additionalData.
                        questionPicker = new AdaptiveAlgorithmController(new ExternalAdaptiveServiceCommunication());
                        break;
                    // Reached for Unknown or any other value.
                    default:
                        throw new QuestionPickerException("Could not determine QuestionPickerType from inputSource.");
                }
            }
            catch (InvalidCastException ex)
            {
                throw new QuestionPickerException("Unexpected input data type for QuestionPickerType. See inner exception for more detail.", ex)
                {
                    QuestionPickerType = questionPickerInfo.QuestionPickerType
                };
            }

            return questionPicker;
        }
    }
}
