/*
 * Result models for a drag-and-drop question: each drop zone is paired with a list of drag
 * options, along with the unassigned options, a marking string and a weighted-marking flag.
 */
using System.Collections.Generic;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Components.DragAndDrop;

namespace Surpass.BusinessLogic.Marking.Results.Model
{
    public class DragAndDropCorrectAnswerResultModel
    {
        public DropZone DropZone { get; set; }
        public List<DragOption> UserAnswer { get; set; }
    }

    public class DragAndDropResultModel : BaseResultModel
    {
        public List<DragAndDropCorrectAnswerResultModel> DropZones { get; set; }
        public List<DragOption> UnassignedDragOptions { get; set; }

        public string Marking { get; set; }
        public bool WeightedMarking { get; set; }
    }
}
