/*
 * Result of one question picker call: the next items, whether they form a group or end the
 * section, the algorithm's estimates, and any errors.
 */
using System.Collections.Generic;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    internal class QuestionPickerResponse : IQuestionPickerResponse
    {
        public QuestionPickerResponse()
        {
            // NextItems starts as an empty list, so a response whose items are never assigned
            // enumerates as empty rather than null, while Errors has no default and stays null
            // until set.
            NextItems = new List<NextItem>();
        }

        public IEnumerable<NextItem> NextItems { get; set; }

        public bool IsItemGroup { get; set; }

        public bool IsEndOfSection { get; set; }

        public IAlgorithmResponse AlgorithmResponse { get; set; }

        public IEnumerable<QuestionPickerError> Errors { get; set; }
    }
}
