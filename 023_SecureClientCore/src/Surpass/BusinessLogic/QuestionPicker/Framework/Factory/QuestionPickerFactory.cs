/*
 * Builds the question picker service for an exam section. The mapper turns the section
 * configuration into a picker type plus initial data. A branching picker receives that data cast
 * to branching rules, together with a response condition and a delivered-item mapper; an adaptive
 * picker receives a fresh external service communication object. A null mapping, a type with no
 * case, or a failed cast each end in QuestionPickerException.
 */
using Surpass.BusinessLogic.QuestionPicker.Adaptive;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Infrastructure;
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
        /// <summary>
        /// Typed over object so initial data of any picker kind fits; the branching case casts it
        /// back to its own type.
        /// </summary>
        private readonly IQuestionPickerInfoMapper<object> m_questionPickerInfoMapper;

        public QuestionPickerFactory()
        {
            m_questionPickerInfoMapper = new QuestionPickerInfoMapper<object>();
        }

        public IQuestionPickerService CreateQuestionPicker(IExamSection examSectionConfiguration)
        {
            var questionPickerInfo = m_questionPickerInfoMapper.MapFrom(examSectionConfiguration);

            if (questionPickerInfo == null)
            {
                throw new QuestionPickerException("Unknown question picker");
            }

            try
            {
                switch (questionPickerInfo.QuestionPickerType)
                {
                    case EQuestionPickerType.Branching:
                        // The initial data is cast to branching rules at run time; an
                        // InvalidCastException from this cast is rewrapped below.
                        return
                            new BranchingAlgorithmController((IBranchingSectionRules)(dynamic)questionPickerInfo.QuestionPickerInitialData,
                                new GetResponseCondition(), new DeliveredItemResponseMapper());

                    case EQuestionPickerType.Adaptive:
                        return new AdaptiveAlgorithmController(new ExternalAdaptiveServiceCommunication());
                }
            }
            catch (InvalidCastException ex)
            {
                // Keeps the original exception as inner and records which picker type had the bad
                // data.
                throw new QuestionPickerException("Question picker info data not in correct format.", ex)
                {
                    QuestionPickerType = questionPickerInfo.QuestionPickerType
                };
            }

            // Reached when the mapped type matches neither case.
            throw new QuestionPickerException("Unknown question picker");
        }
    }
}
