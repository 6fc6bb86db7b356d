/*
 * A component that takes the candidate response, reports attempt and correctness, computes its
 * mark and fills a result model. Weight, marking method, mark adjustment and hint links tell the
 * caller how this component's mark combines with others on the page.
 */
using System.Collections.Generic;
using Surpass.BusinessLogic.Marking.Results;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces
{
    internal interface IMarkableComponent : IInjectableCandidateResponseComponent, IAttemptableComponent
    {
        decimal Mark();
        decimal Weight { get; }
        
        EMarkingMethod MarkingMethod { get; }
        void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark);

        // Hint
        string HintedComponentId { get; }
        List<IMarkableComponent> HintsComponents { get; }
        string HintId { get; }        
        bool HasHintAnswer { get; }

        // Marking
        decimal MarkAdjustment { get; }
        bool AnsweredCorrectly { get; }  
    }
}
