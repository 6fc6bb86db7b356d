/*
 * Stands in for components this code does not score itself. It takes the attempted flag and the
 * mark already recorded in the candidate's "ua" and "um" attributes, reports them through
 * Attempted and Mark, and writes them back unchanged on serialisation.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components
{
    using System;
    using System.Xml.Linq;
    using Surpass.Common.Utility.Xml;
    using Results;
    using Rescoring.Internal;
    using Utility;

    internal class Unsupported : MarkableComponent
    {
        private bool _isAttempted;
        private decimal _mark;

        public Unsupported(XElement componentXml) : base(componentXml)
        {
        }

        public override XElement Serialise()
        {
            var result = new XElement("c");

            result.Add(new XAttribute("id", this.Id));
            result.Add(new XAttribute("wei", this.Weight));
            result.Add(new XAttribute("ua", SerialiseBool(this.Attempted)));
            result.Add(new XAttribute("um", this.Mark()));

            return result;
        }

        public override bool Attempted => _isAttempted;

        public override decimal Mark() => _mark;

        public override void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            // A missing attribute defaults to not attempted and a mark of zero.
            _isAttempted = candidateXmlDoc.GetAttributeValue("ua", false);
            _mark = candidateXmlDoc.GetAttributeValue("um", 0m);
        }

        public override void ApplyRescoringRule(RescoringComponentRule rule)
        {
            // Recorded marks are replayed exactly as given, so any rescoring call throws.
            throw new NotSupportedException();
        }

        public override void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark)
        {
             model.UnsupportedQuestionTypesModel.Add(this.CreateUnsupportedQuestionTypesResultModel(page.Id, mark, this, totalMark));
        }
    }
}
