/*
 * Holds a drop zone's id, title, optional capacity and correct drag options, and scores the
 * options dropped into it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.DragAndDrop
{
    public class DropZone
    {
        public DropZone(string id, DragOption[] correctAnswers, string title, int maxAnswersCount = 0)
        {
            Id = id;
            MaxDragOptionsCount = maxAnswersCount;
            CorrectDragItems = correctAnswers;
            Title = title;
        }
        public string Id { get; }
        public int MaxDragOptionsCount { get; }
        public DragOption[] CorrectDragItems { get;  }
        public string Title { get; }
        public int CountPointsForCorrectAnswers(List<string> dragOptionIds)
        {
            var count = GetCorrectAnswersCount(dragOptionIds);
            // Each wrong option cancels one correct one and the result never goes below 0: 3
            // dropped with 2 correct gives 2 - 1 = 1.
            var result = count - (dragOptionIds.Count - count);

            return result <= 0 ? 0 : result;
        }

        public int GetCorrectAnswersCount(List<string> dragOptionIds)
        {
            // An id dropped more than once counts each time it matches a correct option.
            return dragOptionIds.Where(id => CorrectDragItems.Select(s => s.Id).Contains(id)).Count();
        }
    }
}
