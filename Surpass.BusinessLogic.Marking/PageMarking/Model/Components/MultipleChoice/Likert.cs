/*
 * Models a Likert component that collects candidate choices without scoring them. The constructor
 * reads the answer columns and the statements from the page XML. InjectCandidateResponse later
 * fills the selections from the candidate's response. Serialise and FillModel pass those
 * selections on unchanged. Mark is always zero and ApplyRescoringRule does nothing, so the
 * component only records what was chosen.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.MultipleChoice
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Surpass.BusinessLogic.Marking.Results;
    using Surpass.BusinessLogic.Marking.Results.Model;

    internal class Likert : MarkableComponent
    {
        public List<LikertOption> Options { get; set; }

        public List<LikertStatement> Statements { get; set; }

        public List<LikertSelection> Selections { get; set; }

        public Likert(XElement pageXml)
            : base(pageXml)
        {
            this.Options = pageXml.Elements("I").Where(e => (int)e.Attribute("gTy") == 18).Select(e => new LikertOption
            {
                Id = (int)e.Attribute("ID"),
                Text = this.GetInnerXml(e.Descendants("FONT").FirstOrDefault())
            }).ToList();

            List<XElement> statementElements = pageXml.Elements("I").Where(e => (int)e.Attribute("gTy") == 19).ToList();
            if (statementElements.Any())
            {
                this.Statements = statementElements.Select(e => new LikertStatement
                {
                    Id = (int)e.Attribute("ID"),
                    Text = this.GetInnerXml(e.Descendants("FONT").FirstOrDefault())
                }).ToList();
            }
        }

        /// <summary>
        /// Returns the markup inside the first FONT element, child tags included, so formatted text
        /// is kept; a missing FONT yields null.
        /// </summary>
        private string GetInnerXml(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            using (XmlReader reader = element.CreateReader())
            {
                // A freshly created reader sits before the element, so it must be moved onto it
                // before ReadInnerXml can return its contents.
                reader.MoveToContent();
                return reader.ReadInnerXml();
            }
        }

        public override XElement Serialise()
        {
            var xml = new XElement("c");
            xml.Add(new XAttribute("id", this.Id));
            xml.Add(new XAttribute("ua", this.SerialiseBool(this.Attempted)));
            xml.Add(new XAttribute("um", this.Mark()));
            xml.Add(new XAttribute("wei", this.Weight));

            // Selections stays null until a response is injected, so an unanswered component
            // writes only the attributes, with um always 0.
            foreach (LikertSelection selection in this.Selections ?? new List<LikertSelection>())
            {
                var selectionNode = new XElement("i");
                selectionNode.SetAttributeValue("optionId", selection.OptionId);

                // Selections without a statement id omit the statementId attribute rather than
                // writing an empty value.
                if (selection.StatementId.HasValue)
                {
                    selectionNode.SetAttributeValue("statementId", selection.StatementId.Value);
                }

                xml.Add(selectionNode);
            }

            return xml;
        }

        /// <summary>
        /// True only once a response with at least one i element has been injected.
        /// </summary>
        public override bool Attempted => this.Selections?.Any() ?? false;

        public override decimal Mark()
        {
            // There's no marking for this component, so Mark always is 0.
            return 0;
        }

        public override void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            // A null response leaves any earlier selections in place; a non-null one replaces
            // them.
            if (candidateXmlDoc != null)
            {
                this.Selections = candidateXmlDoc.Elements("i").Select(e => new LikertSelection
                {
                    OptionId = (int)e.Attribute("optionId"),
                    StatementId = this.GetStatementId(e)
                }).ToList();
            }            
        }

        /// <summary>
        /// A missing or blank statementId gives null; any other value must parse as an integer, or
        /// the cast throws.
        /// </summary>
        private int? GetStatementId(XElement element)
        {
            XAttribute statementAttribute = element.Attribute("statementId");

            if (statementAttribute != null && !string.IsNullOrWhiteSpace(statementAttribute.Value))
            {
                return (int)statementAttribute;
            }

            return null;
        }

        public override void ApplyRescoringRule(Rescoring.Internal.RescoringComponentRule rule)
        {
            //  Due to the flexibility of properties passing through, it's possible that someone has specified a rule.NewScore.
            //  Ignore this - The likert component has no concept of score based upon the rationale.
        }

        /// <summary>
        /// The mark and totalmark arguments are ignored; the page's id, not the component's,
        /// identifies the result entry.
        /// </summary>
        public override void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalmark)
        {
            var likertResultModel = new LikertResultModel
            {
                Id = page.Id,
                Options = this.Options,
                Statements = this.Statements,
                Selections = this.Selections,
                Attempted = this.Attempted,
            };

            model.LikertModel.Add(likertResultModel);
        }
    }
}
