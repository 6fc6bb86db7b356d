/*
 * Result of classifying a section: the picker type plus optional initial data. The mapper sets
 * that data only for branching sections, where it holds the matched section's rules.
 */
using System.Diagnostics.CodeAnalysis;
using Surpass.BusinessLogic.QuestionPicker.Framework.Enums;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    internal class QuestionPickerInfo<T> : IQuestionPickerInfo<T> where T : class
    {
        public EQuestionPickerType QuestionPickerType { get; set; }
        
        public T QuestionPickerInitialData { get; set; }
    }
}
