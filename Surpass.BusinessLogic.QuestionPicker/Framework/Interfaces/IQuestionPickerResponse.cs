/*
 * Describes a picker's answer: the next items, whether they form a group, whether the section has
 * ended, the algorithm result and any errors.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces
{
    using System.Collections.Generic;

    using Surpass.BusinessLogic.QuestionPicker.Framework.Models;

    public interface IQuestionPickerResponse
    {
        /// <summary>
        /// Only NextItems lacks a setter; every other member here can be assigned.
        /// </summary>
        IEnumerable<NextItem> NextItems { get; }

        bool IsItemGroup { get; set; }

        bool IsEndOfSection { get;  set; }

        IAlgorithmResponse AlgorithmResponse { get; set; }

        IEnumerable<QuestionPickerError> Errors { get; set; }
    }
}
