/*
 * Turns an exam section into a working question picker. The mapper first classifies the section
 * and, for branching sections, extracts that section's rules. The factory then switches on the
 * resulting type to build either an adaptive controller or a branching controller seeded with
 * those rules. A section that maps to nothing, or to an unlisted type, becomes a
 * QuestionPickerException, as does a failed cast of the initial data.
 */
using Surpass.BusinessLogic.QuestionPicker.Adaptive;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Infrastructure;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request;
using Surpass.BusinessLogic.QuestionPicker.Branching;
using Surpass.BusinessLogic.QuestionPicker.Branching.Conditions;
using Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Branching.Utility;
using Surpass.BusinessLogic.QuestionPicker.Framework.Enums;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Framework.Mappers;
using System;

namespace Surpass.BusinessLogic.QuestionPicker.Framework.Factory
{
    internal class QuestionPickerFactory : IQuestionPickerFactory
    {
        private readonly IQuestionPickerInfoMapper<object> m_questionPickerInfoMapper;

        public QuestionPickerFactory()
        {
            // The mapper is closed over object so that initial data of any picker type can be
            // carried through it.
            m_questionPickerInfoMapper = new QuestionPickerInfoMapper<object>();
        }

        public IQuestionPickerService CreateQuestionPicker(IExamSection inputSource)
        {
            var questionPickerInfo = m_questionPickerInfoMapper.MapFrom(inputSource);
            if (questionPickerInfo == null)
            {
                throw new QuestionPickerException("Question Picker Type Not Registered");
            }

            try
            {
                var questionPickerType = questionPickerInfo.QuestionPickerType;
                switch (questionPickerType)
                {
                    case EQuestionPickerType.AdaptiveAlgorithm:
                        // The adaptive controller takes no initial data from the mapping; it gets
                        // only a fresh external service communication object.
                        return new AdaptiveAlgorithmController(new ExternalAdaptiveServiceCommunication());
                    case EQuestionPickerType.BranchingAlgorithm:
                        // The initial data is held as object, so the (dynamic) step defers its
                        // conversion to IBranchingSectionRules until runtime.
                        return new BranchingAlgorithmController((IBranchingSectionRules)(dynamic)questionPickerInfo.QuestionPickerInitialData, new GetResponseCondition(), new DeliveredItemResponseMapper());
                    default:
                        throw new QuestionPickerException("Question Picker Type Not Registered");
                }
            }
            catch (InvalidCastException e)
            {
                // The cast failure is kept as the inner exception, and the picker type is attached
                // so callers can see which branch failed.
                throw new QuestionPickerException("Adaptive Section Detected, Invalid Adaptive Data Set", e)
                {
                    QuestionPickerType = questionPickerInfo.QuestionPickerType
                };
            }
        }
    }
}
