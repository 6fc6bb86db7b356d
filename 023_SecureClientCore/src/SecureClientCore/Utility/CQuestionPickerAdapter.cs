/*
 * Wraps a question-picker engine for one exam section and turns its answers into XML strings for
 * the caller. GetNextQuestion asks the engine for the next items, formats them into a
 * QuestionPickerResponse and passes it through the helper's BuildFullReturn with code 0. A null
 * answer gives an end-of-section response with code 0, and a QuestionPickerException gives the
 * same response with code 897. The items from the last answer stay readable through NextItems, and
 * SectionId lets a factory tell which section the adapter serves.
 */
using SecureClient.Common;
using Surpass.BusinessLogic.QuestionPicker.Framework;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Model.UserResponses.Interfaces;
using SecureClientCore.Logging;
using System;
using System.Collections.Generic;
using System.Text;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Thin adapter class for calling Question Picker engine
    /// </summary>
    public class CQuestionPickerAdapter : IGetNextQuestion
    {
        private readonly ILogger m_logger;
        private readonly IQuestionPicker m_questionPicker;
        private readonly IExamSection m_examSection;
        private readonly IHelperMethods m_helperMethod;
        /// <summary>
        /// {0} is the multiple-items flag, {1} the end-of-section flag and {2} the item list; an
        /// empty NextItem pair always follows the list inside the outer element.
        /// </summary>
        private readonly string m_responseXmlTemplate = "<QuestionPickerResponse><IsMultipleAllow>{0}</IsMultipleAllow><IsEndOfSection>{1}</IsEndOfSection><NextItem>{2}<NextItem></NextItem></NextItem></QuestionPickerResponse>";
        private readonly string m_endOfSectionResponseXml = "<QuestionPickerResponse><IsEndOfSection>1</IsEndOfSection></QuestionPickerResponse>";

        /// <summary>
        /// CQuestionPickerAdapter constructor
        /// </summary>
        /// <param name="adaptee">Instance of IQuestionPicker</param>
        /// <param name="examSection">Exam Section</param>
        /// <param name="logger"> logger</param>
        public CQuestionPickerAdapter(IQuestionPicker adaptee, IExamSection examSection, IHelperMethods helperMethod, ILogger logger=null)
        {
            if (adaptee == null)
                throw new ArgumentNullException("QuestionPicker");
            if(examSection==null)
                throw new ArgumentNullException("ExamSection");
            // The logger is optional and may stay null; every log call below checks for it.
            m_logger = logger;
            m_questionPicker = adaptee;
            m_examSection = examSection;
            m_helperMethod = helperMethod;

        }

        /// <summary>
        /// Adapter method to get next item
        /// </summary>
        /// <param name="currentQuestion"></param>
        /// <param name="candidateResponses"></param>
        /// <returns></returns>
        public string GetNextQuestion(string currentQuestion, IItemResponse candidateResponses)
        {
            string nextItemResponse;
            string nextItemString = "";
            try
            {
                var nextItems = m_questionPicker.GetNextItem(m_examSection, candidateResponses, currentQuestion);
                if (nextItems != null)
                {
                    nextItemResponse = GetNextItemResponse(nextItems);
                    nextItemString = m_helperMethod.BuildFullReturn(nextItemResponse, 0);
                }
                else
                { nextItemString = m_helperMethod.BuildFullReturn(m_endOfSectionResponseXml, 0); }
            }
            catch (QuestionPickerException ex)
            {
                if (m_logger != null)
                {
                    m_logger.LogError(ex.Message, nameof(CQuestionPickerAdapter), "GetNextQuestion", 289);
                    m_logger.LogDebugEvent(ex.ToString(), nameof(CQuestionPickerAdapter), "GetNextQuestion", 85);
                }
                // Only picker exceptions become an end-of-section reply; exceptions of any other
                // type propagate to the caller.
                nextItemString = m_helperMethod.BuildFullReturn(m_endOfSectionResponseXml, 897);
            }
            return nextItemString;
        }

        public int SectionId
        {
            get { return m_examSection.SectionId; }
        }

        public IEnumerable<NextItem> NextItems { get; private set; }

        private string GetNextItemResponse(IQuestionPickerResponse nextItems)
        {
            StringBuilder nextItemList = new StringBuilder();
            // Set before null entries are skipped, so NextItems can hold nulls; when the engine
            // returns null it keeps the previous call's items.
            NextItems = nextItems.NextItems;
            int nextItemCount = 0;
            foreach (NextItem nextItem in nextItems.NextItems)
            {
                if (nextItem != null)
                {
                    nextItemCount++;
                    nextItemList.Append("<NextItem>" + nextItem.ItemId + "</NextItem><NextItem></NextItem>");
                }
            }

            // With non-null items 5 and 7, not a group and not the end, this yields flags "1" and
            // "0" and the list
            // "<NextItem>5</NextItem><NextItem></NextItem><NextItem>7</NextItem><NextItem></NextItem>";
            // a single item outside a group gives "0".
            return string.Format(m_responseXmlTemplate
                                   , (nextItems.IsItemGroup || nextItemCount > 1 ? "1" : "0")
                                   , (nextItems.IsEndOfSection ? "1" : "0")
                                   , nextItemList);
        }  
    }
}
