using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal;
using Surpass.BusinessLogic.Marking.Results;
using Surpass.BusinessLogic.Marking.Results.Model;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.Common.Model.Utilities.Mathematics;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model
{
    internal abstract class MarkableComponent : Component, IMarkableComponent
    {
        public const int AwardedMarkDecimalPlaces = 8;

        public abstract bool Attempted { get; }

        public abstract decimal Mark();
        public abstract void InjectCandidateResponse(XElement candidateXmlDoc);
        public abstract void ApplyRescoringRule(RescoringComponentRule rule);

        public abstract void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark);

        protected MarkableComponent(XElement componentXml)
        {
            // Missing attributes fall back to defaults: no ID gives an empty Id, no weight gives
            // 0, and the marking method defaults to cumulative, so partial marks count.
            Id = componentXml.GetAttributeValue("ID", string.Empty);
            MarkingMethod = componentXml.GetAttributeValue("maM", EMarkingMethod.Cumulative);
            MarkType = componentXml.GetAttributeValue("maT", MarkTypeKey.Standard);
            Weight = componentXml.GetAttributeValue("wei", 0M);
            HintsComponents = new List<IMarkableComponent>();
        }

        #region IMarkableComponent Members

        public decimal Weight { get; internal set; }

        public EMarkingMethod MarkingMethod { get; set; }

        public MarkTypeKey MarkType { get; set; }
        public bool PartialMarks => MarkingMethod == EMarkingMethod.Cumulative;
        /// <summary>
        ///     The parent component to which this hint slash or ref belongs to
        /// </summary>
        public string HintedComponentId { get; protected set; }

        /// <summary>
        ///     Identifies all the hints connected to the current component
        /// </summary>
        public List<IMarkableComponent> HintsComponents { get; }

        /// <summary>
        ///     The id of the hint that has been used at run-time
        /// </summary>
        public string HintId { get; protected set; }

        /// <summary>
        ///     if a hint has been used at run-time, the mark adjustment represents by how much does this hint affect the softmark
        /// </summary>
        public decimal MarkAdjustment { get; protected set; }

        /// <summary>
        ///     if a hint has been used at run-time, this Answered is true
        /// </summary>
        public bool AnsweredCorrectly { get; protected set; } = false;

        /// <summary>
        ///     Indicates whether this component has a hint answer
        /// </summary>
        public bool HasHintAnswer { get; set; }

        /// <summary>
        /// Get the answer selected by the user.
        /// </summary>

        public string UserAnswer { get; private set; }


        #endregion
        
        protected static void SetBaseModelSettings(string pageId, decimal userMark,
            IMarkableComponent firstComponent, BaseResultModel result,
            decimal totalMark, EItemType type)
        {
            result.Id = pageId;
            result.UserMark = userMark;
            result.Weighting = firstComponent.Weight;
            result.Attempted = firstComponent.Attempted;
            result.Type = type;
            // AwardedMark rounds to fewer places as totalMark grows, so the product keeps about
            // eight significant digits: with totalMark 250, Log10 floors to 2 and rounding is to 6
            // places. A totalMark of 0 returns 0, which also keeps Log10 from being taken of zero.
            result.AwardedMark = totalMark == 0
                ? 0
                : (double) SurpassMath.Round(userMark * totalMark, AwardedMarkDecimalPlaces - (int) Math.Floor(Math.Log10((double) totalMark)),MidpointRounding.AwayFromZero);
        }
        
        protected UnsupportedQuestionTypesResultModel CreateUnsupportedQuestionTypesResultModel(string pageId, decimal userMark,
            IMarkableComponent item, decimal totalMark)
        {
            var model = new UnsupportedQuestionTypesResultModel();
            // Only an exact GapFill type has its first item's text copied as the essay response;
            // for any other type the response is left unset.
            if (item.GetType() == typeof(Components.GapFill.GapFill))
            {
                var userResponse = ((Components.GapFill.GapFill) item).Items[0].CurrentText;
                model.response = new ItemResponseEssayModel
                {
                    UserAnswer = userResponse
                };

            }
            // Unsupported types are still given base settings, with type None, so they carry a
            // user mark and an awarded mark.
            SetBaseModelSettings(pageId, userMark, item, model, totalMark, EItemType.None);
            return model;
        }
    }
}
