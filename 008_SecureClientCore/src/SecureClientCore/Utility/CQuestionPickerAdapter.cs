namespace SecureClientCore.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using Surpass.BusinessLogic.QuestionPicker.Framework;
    using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
    using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
    using Surpass.Common.Model.UserResponses.Interfaces;

    using ILogger = SecureClient.Common.ILogger;

    /// <summary>
    /// Question Picker Adapter
    /// </summary>
    public class CQuestionPickerAdapter : IGetNextQuestion
    {
        /// <summary>
        /// logger object
        /// </summary>
        private readonly ILogger m_logger;

        /// <summary>
        /// The question picker.
        /// </summary>
        private readonly IQuestionPicker m_questionPicker;

        /// <summary>
        /// The exam section
        /// </summary>
        private readonly IExamSection m_examSection;

        /// <summary>
        /// The helpers instance
        /// </summary>
        private readonly IHelperMethods m_helperMethod;

        /// <summary>
        /// The response xml template.
        /// </summary>
        private readonly string m_responseXmlTemplate = "{0}<ResponseData>{2}</ResponseData>{1}";

        /// <summary>
        /// The end of section response XML
        /// </summary>
        private readonly string m_endOfSectionResponseXml = @"<attempt No_Response=""Yes"" IsEndOfSection=""Yes""/>";

        /// <summary>
        /// Initializes a new instance of the <see cref="CQuestionPickerAdapter"/> class.
        /// </summary>
        /// <param name="adaptee">
        /// The adaptee.
        /// </param>
        /// <param name="examSection">
        /// The exam Section
        /// </param>
        /// <param name="helperMethod">
        /// The helper method
        /// </param>
        /// <param name="logger">
        /// The logger instance (optional).
        /// </param>
        public CQuestionPickerAdapter(IQuestionPicker adaptee, IExamSection examSection, IHelperMethods helperMethod, ILogger logger = null)
        {
            // The logger is optional and every use checks it for null. helperMethod is not
            // checked, and GetNextQuestion relies on it.
            if (adaptee == null)
            {
                throw new ArgumentNullException("adaptee");
            }

            if (examSection == null)
            {
                throw new ArgumentNullException("examSection");
            }

            this.m_logger = logger;
            this.m_helperMethod = helperMethod;
            this.m_questionPicker = adaptee;
            this.m_examSection = examSection;
        }

        /// <summary>
        /// Gets the next question to be returned
        /// </summary>
        /// <param name="currentQuestion">
        /// The current question.
        /// </param>
        /// <param name="candidateResponses">
        /// The candidate responses.
        /// </param>
        /// <returns>
        /// The string containing the  next item from the adaptee
        /// </returns>
        public string GetNextQuestion(string currentQuestion, IItemResponse candidateResponses)
        {
            string oResponseMessageXml;
            var oResult = "";

            try
            {
                var oQPResponse = this.m_questionPicker.GetNextItem<string>(this.m_examSection, candidateResponses, currentQuestion);
                if (oQPResponse != null)
                {
                    oResponseMessageXml = this.BuildResponseXmlForDelivery(oQPResponse);
                    // Status 0 marks a normal reply. The catch below uses 49 with the same
                    // end-of-section XML.
                    oResult = this.m_helperMethod.BuildFullReturn(oResponseMessageXml, 0);
                }
                else
                {
                    // A null picker response is reported as end of section with status 0, unlike
                    // the failure path.
                    oResult = this.m_helperMethod.BuildFullReturn(this.m_endOfSectionResponseXml, 0);
                }
            }
            catch (QuestionPickerException ex)
            {
                // Only QuestionPickerException is handled. Any other exception from the picker or
                // the helper reaches the caller.
                if (this.m_logger != null)
                {
                    this.m_logger.LogError(ex.Message);
                    this.m_logger.LogDebugEvent(ex.ToString());
                }

                //We always return an empty response, as this error in the code will not
                //fix itself by ignoring it - as a result we will tell the client to move
                //onto the next section.
                //If this is the first section then the candidate will be told to progress to the next
                //task.
                oResult = this.m_helperMethod.BuildFullReturn(this.m_endOfSectionResponseXml, 49);
            }

            return oResult;
        }

        /// <summary>
        /// The next items.
        /// </summary>
        public IEnumerable<NextItem> NextItems { get; private set; }

        /// <summary>
        /// Gets the section id
        /// </summary>
        public int SectionId
        {
            // The factory compares this value to decide whether a cached adapter can be reused.
            get { return this.m_examSection.SectionId; }
        }

        #region Private methods

        private string BuildResponseXmlForDelivery(IQuestionPickerResponse oQPResponse)
        {
            int numberOfNodes = 0;
            var itemListSb = new StringBuilder();
            // The full list is exposed, including null entries. It changes only when the picker
            // returns a response, so after an end-of-section reply it still holds the previous
            // items.
            this.NextItems = oQPResponse.NextItems;

            foreach (NextItem item in oQPResponse.NextItems)
            {
                if (item == null)
                {
                    continue;
                }

                ++numberOfNodes;
                itemListSb.Append(@"<OptionItemId>" + item.ItemId + @"</OptionItemId>");
            }

            string cBlockTag = "<ClozeBlock>false</ClozeBlock><Response>true</Response>";

            // An item group, or more than one non-null item, is sent as a cloze block with
            // Response false. A single item uses the defaults.
            if ((oQPResponse.IsItemGroup) || (numberOfNodes > 1))
            {
                cBlockTag = "<ClozeBlock>true</ClozeBlock><Response>false</Response>";
            }

            string eosTag = oQPResponse.IsEndOfSection ? "<EndOfSection/>" : "";

            // The placeholders are filled out of order: {0} is the cloze tag, {2} the items and
            // {1} the end marker. For example, item 12 with no end marker gives
            // "<ClozeBlock>false</ClozeBlock><Response>true</Response><ResponseData><OptionItemId>12</OptionItemId></ResponseData>".
            string returnResponseXml = string.Format(this.m_responseXmlTemplate, cBlockTag, eosTag, itemListSb);

            return returnResponseXml;
        }

        #endregion
    }
}
