/*
 * Marks a custom question type component by taking the mark recorded in the candidate's response
 * rather than computing one. InjectCandidateResponse must run first to set the attempted flag and
 * the mark; before that, or with a null response, the component reports not attempted and a mark
 * of 0. Serialise and FillModel then expose those stored values, and rescoring is not supported.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal;
using Surpass.BusinessLogic.Marking.Results;
using Surpass.BusinessLogic.Marking.Results.Model;
using Surpass.BusinessLogic.Marking.Utility;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Cqt
{
    internal class CustomQuestionType : MarkableComponent
    {
        private decimal _cqtResult;
        private bool _userAttempted;

        public CustomQuestionType(XElement componentXml) : base(componentXml)
        {
            _userAttempted = false;
            _cqtResult = 0;
        }

        public override bool Attempted => _userAttempted;

        public override void ApplyRescoringRule(RescoringComponentRule rule)
        {
            throw new NotImplementedException("Not implemented for CQT");
        }

        public override void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark)
        {
            model.CustomQuestionTypeModel.Add(CreateCustomQuestionTypeResultModel(page.Id, mark, this, totalMark, EItemType.Question));
        }

        public override void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            if ( candidateXmlDoc != null)
            {
                // The ua attribute defaults to 0, and Convert.ToBoolean turns any nonzero number
                // into true.
                _userAttempted = Convert.ToBoolean(candidateXmlDoc.GetAttributeValue("ua", 0));
                XElement item = candidateXmlDoc.Element("i");
                // The mark is copied from the um attribute of the i child, defaulting to 0 when
                // the attribute is absent.
                _cqtResult = item.GetAttributeValue("um", (decimal)0);
            }
        }

        public override decimal Mark()
        {
            return _cqtResult;
        }

        public override XElement Serialise()
        {
            // Writes a c element holding the id, the attempted flag and the stored mark.
            var cXe = new XElement("c");
            cXe.Add(new XAttribute("id", Id));
            cXe.Add(new XAttribute("ua", SerialiseBool(Attempted)));
            cXe.Add(new XAttribute("um", Mark()));

            return cXe;
        }

        private CustomQuestionTypeResultsModel CreateCustomQuestionTypeResultModel(string pageId, decimal userMark, CustomQuestionType item, decimal totalMark, EItemType type)
        {
            var model = new CustomQuestionTypeResultsModel();
            SetBaseModelSettings(pageId, userMark, item, model, totalMark, type);
            return model;
        }
    }
}
