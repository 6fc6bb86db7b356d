/*
 * Result models for a select-from-a-list question: the candidate's chosen options, a list of
 * correct option lists, and a partial-marks flag. It also holds a per-placeholder breakdown, where
 * each placeholder carries its own options, mark, attempted flag and Id.
 */
using System.Collections.Generic;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Components.SelectFromAList;

namespace Surpass.BusinessLogic.Marking.Results.Model
{
    public class SelectFromAListPlaceholderResultModel
    {
        public List<SelectFromAListOption> PlaceholderOptions { get; set; }
        public decimal UserMark { get; set; }
        public bool Attempted { get; set; }
        public string Id { get; set; }
    }

    public class SelectFromAListResultModel : BaseResultModel
    {
        public List<SelectFromAListOption> CandidateAnswers { get; set; }
        public List<List<SelectFromAListOption>> CorrectAnswers { get; set; }
        public bool PartialMarks { get; set; }

        public List<SelectFromAListPlaceholderResultModel> PlaceholdersList { get; set; }
    }
}
