/*
 * Defines the contract for a scale score setup: its raw-to-scale rows, ids, version, type, and
 * whether scaling applies.
 */
using System.Collections.Generic;

namespace Surpass.Common.Model.Exams.ScaleScoring.Interfaces
{
    public interface IScaleScore
    {
        List<ScaleScoreItem> ScaleScoreItems { get; set; }
        bool RequiresScaleScore { get; }
        int IBScaleScoreID { get; set; }
        int ScaleScoreVersion { get; set; }
        int ScaleScoreID { get; set; }
        ScaleScoreType ScaleScoreType { get; set; }
    }
}
