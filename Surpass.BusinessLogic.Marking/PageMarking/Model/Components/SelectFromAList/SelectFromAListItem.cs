/*
 * Models a select-from-a-list item whose options, each flagged correct or not, come from the O
 * children of its XML. InjectCandidateResponse matches the candidate's answer id to one option and
 * flags it as selected. Mark gives 1 for a correct selection and 0 otherwise, and Serialise writes
 * the chosen option back out. Rescoring and result-model filling are not supported and throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal;
using Surpass.BusinessLogic.Marking.Results;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.SelectFromAList
{
    internal class SelectFromAListItem : MarkableComponent, IItem
    {
        public SelectFromAListItem(XElement componentXml)
            : base(componentXml)
        {
            Options = new List<SelectFromAListOption>();

            // Only direct children are read, and the element name match ignores case, so both O
            // and o count.
            foreach (var xElement in componentXml.Elements().Where(x => x.Name.LocalName.Equals("O", StringComparison.OrdinalIgnoreCase)))
            {
                // ID must be present and numeric or int.Parse throws; an option is correct only
                // when cor is exactly "1", and its text is the element's full text content.
                Options.Add(new SelectFromAListOption
                {
                    Id = int.Parse(xElement.Attribute("ID").Value),
                    IsCorrect = xElement.Attribute("cor")?.Value == "1",
                    Text = xElement.Value
                });
            }
        }

        public List<SelectFromAListOption> Options { get; set; }

        public SelectFromAListOption SelectedOption { get; set; }

        public override bool Attempted => SelectedOption != null;

        public override void ApplyRescoringRule(RescoringComponentRule rule)
        {
            throw new NotSupportedException();
        }

        public override void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark)
        {
            throw new NotSupportedException();
        }

        public override void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            if (candidateXmlDoc != null)
            {
                // ansId takes precedence; sl is read only when ansId is missing or blank.
                string answerIdValue = candidateXmlDoc.Attribute("ansId")?.Value;
                if (string.IsNullOrWhiteSpace(answerIdValue))
                {
                    answerIdValue = candidateXmlDoc.Attribute("sl")?.Value;
                }

                // An unparsable id or an id of 0 is treated as no answer, leaving SelectedOption
                // as it was.
                if (!string.IsNullOrWhiteSpace(answerIdValue)
                    && int.TryParse(answerIdValue, out int answerId)
                    && answerId != 0)
                {
                    // An id matching no option gives null, while two options sharing that id make
                    // SingleOrDefault throw.
                    SelectedOption = Options.SingleOrDefault(o => o.Id == answerId);

                    if (SelectedOption != null)
                    {
                        SelectedOption.IsSelected = true;
                    }
                }
            }
        }

        public override decimal Mark()
        {
            // For example, a chosen option whose cor is "1" gives 1, and a wrong or missing choice
            // gives 0.
            return Attempted && SelectedOption.IsCorrect ? 1 : 0;
        }

        public override XElement Serialise()
        {
            var xml = new XElement("i");
            xml.Add(new XAttribute("id", Id));
            // With no selection this writes cor="0", an empty ansId and empty text.
            xml.Add(new XAttribute("cor", Convert.ToInt32(SelectedOption?.IsCorrect ?? false)));
            xml.Add(new XAttribute("ansId", SelectedOption?.Id.ToString() ?? string.Empty));
            xml.Add(new XText(SelectedOption?.Text ?? string.Empty));
            return xml;
        }
    }

    public class SelectFromAListOption
    {
        public int Id { get; set; }

        public string Text { get; set; }

        public bool IsCorrect { get; set; }

        public bool IsSelected { get; set; }
    }
}
