using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Custom.MarkableGroups;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal;
using Surpass.BusinessLogic.Marking.Results;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Custom
{
    internal class CustomComponent : MarkableComponent
    {
        public MarkableGroup MarkableGroup { get; }

        public CustomComponent(XElement componentXml) : base(componentXml)
        {
            var groupXElement = componentXml.XPathSelectElements("I[@gTy]").SingleOrDefault();
            if (groupXElement == null) return;
            MarkableGroup = MarkableGroupHelper.GetMarkableGroup(groupXElement);
        }

        public override XElement Serialise()
        {
            // The c element carries the component's id, attempted flag, mark and weight, with the
            // group's own serialised element nested inside.
            var cXe = new XElement("c");
            cXe.Add(new XAttribute("id", Id));
            cXe.Add(new XAttribute("ua", SerialiseBool(Attempted)));
            cXe.Add(new XAttribute("um", Mark()));
            cXe.Add(new XAttribute("wei", Weight));
            cXe.Add(MarkableGroup.Serialise());

            return cXe;
        }

        public override bool Attempted => MarkableGroup.Attempted;

        public override decimal Mark()
        {
            return MarkableGroup.Mark();
        }

        public override void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            MarkableGroup.InjectCandidateResponse(candidateXmlDoc);
        }

        public override void ApplyRescoringRule(RescoringComponentRule rule)
        {
            MarkableGroup.ApplyRescoringRule(rule);
        }

        public override void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark)
        {
            MarkableGroup.FillModel(model, page, mark, totalMark);
        }
    }
}
