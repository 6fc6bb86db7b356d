/*
 * Turns a list of "I" items, each marked on its own, into one component score. The constructor
 * builds one item per "I" element, and InjectCandidateResponse then gives each item its matching
 * candidate element. After that, Mark, Serialise and FillModel read the items' state. Mark also
 * sets AnsweredCorrectly, so any call to Mark or Serialise refreshes that flag.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.SelectFromAList
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Surpass.Common.Utility.Xml;
    using Results;
    using Results.Model;
    using Utility;
    using Rescoring.Internal;

    internal class SelectFromAListComponent : MarkableComponent
    {
        #region Ctor

        public SelectFromAListComponent(XElement componentXml) : base(componentXml)
        {
            this.Items = new List<SelectFromAListItem>();

            // Items keep the document order of the "I" elements, so the per-item lists built in
            // CreateResultModel line up by index.
            foreach (var item in componentXml.Elements("I"))
            {
                this.Items.Add(new SelectFromAListItem(item));
            }
        }

        #endregion Ctor

        #region Properties

        public List<SelectFromAListItem> Items { get; set; }

        #endregion Properties

        #region IAttemptableComponent members

        /// <summary>
        /// True as soon as any single item is attempted, not only when all of them are.
        /// </summary>
        public override bool Attempted => Items.Any(i => i.Attempted);

        #endregion IAttemptableComponent members

        #region IRescorableComponent members

        /// <summary>
        /// Rescoring is not available for this component, and every call throws.
        /// </summary>
        public override void ApplyRescoringRule(RescoringComponentRule rule)
        {
            throw new System.NotSupportedException();
        }

        #endregion IRescorableComponent members

        #region IFillModel members

        public override void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark)
        {
            // The mark stored in the model is the one the caller passes in, not a fresh result of
            // Mark.
            model.SelectFromAListResultModels.Add(this.CreateResultModel(page.Id, mark, this, totalMark));
        }

        #endregion IFillModel members

        #region IInjectable members

        public override void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            // Each item is matched by its own "id" against the "i" children of the candidate
            // component, so matching is by id and not by position.
            foreach (var item in this.Items)
            {
                //Try to find the candidate's response for this item by Id
                var correspondingCandidateComponent = this.GetCorrespondingElementInCandidateXml(
                    candidateXmlDoc,
                    "i",
                    "id",
                    item.Id);
                item.InjectCandidateResponse(correspondingCandidateComponent);
            }
        }

        #endregion IInjectable members

        #region IMarkableComponent members

        public override decimal Mark()
        {
            // The score is the fraction of items with a positive mark, and the size of each item's
            // mark does not count. For example, 3 items with 2 scoring above zero give 2/3, about
            // 0.667.
            var score = (decimal)Items.Count(i => i.Mark() > decimal.Zero) / Items.Count;

            // Under absolute marking any partial fraction drops to zero, so the 2/3 above becomes
            // 0 and only a full 1 survives.
            if (score < decimal.One && MarkingMethod == EMarkingMethod.Absolute)
            {
                score = default(decimal);
            }

            AnsweredCorrectly = score == decimal.One;
            return score;
        }

        #endregion IMarkableComponent members

        #region IPageModelSerialiser members

        public override XElement Serialise()
        {
            var result = new XElement("c");

            result.Add(new XAttribute("id", Id));
            result.Add(new XAttribute("ua", SerialiseBool(Attempted)));
            // The "um" value is recomputed through Mark here, which also updates
            // AnsweredCorrectly.
            result.Add(new XAttribute("um", Mark()));
            result.Add(new XAttribute("wei", Weight));

            foreach (var problem in this.Items)
            {
                result.Add(problem.Serialise());
            }

            return result;
        }

        #endregion IPageModelSerialiser members

        #region Private Methods

        private SelectFromAListResultModel CreateResultModel(string pageId, decimal userMark, SelectFromAListComponent selectFromAListComponent, decimal totalMark)
        {
            // CorrectAnswers, CandidateAnswers and PlaceholdersList each hold one entry per item
            // in Items order, so index i refers to the same item in all three lists.
            var result = new SelectFromAListResultModel
            {
                CorrectAnswers = this.Items.Select(i => i.Options.Where(o => o.IsCorrect).ToList()).ToList(),
                CandidateAnswers = this.Items.Select(i => i.SelectedOption).ToList(),
                PartialMarks = this.PartialMarks,
                PlaceholdersList = this.Items.Select(i => new SelectFromAListPlaceholderResultModel
                {
                    Id = i.Id,
                    Attempted = i.Attempted,
                    UserMark = i.Mark(),
                    PlaceholderOptions = i.Options.ToList()
                }).ToList()
            };
            SetBaseModelSettings(pageId, userMark, selectFromAListComponent, result, totalMark, EItemType.Question);

            return result;
        }
        #endregion
    }
}
