/*
 * Maps a candidate's raw mark to a scale score or tag score from a list of mapping entries.
 * Entries are read in list order and treated as ascending by RawScore. A mark below the first
 * valued entry gets that entry's score, a mark above the last entry gets the last valued score,
 * and otherwise the score comes from the last entry whose RawScore does not exceed the mark. For
 * example, with 0→100, 10→150 and 20→200, a mark of 15 gives 150.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.ScaleScoring
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Surpass.BusinessLogic.Marking.Exceptions;
    using Surpass.Common.Model.Exams.ScaleScoring;

    public static class ScaleScoreCalculator
    {
        public static decimal? GetScaleScore(decimal userMark, List<ScaleScoreItem> scaleScoreMappings, ScaleScoreType scaleScoreType = ScaleScoreType.Raw)
        {
            // An empty mapping list means no scale score.
            if (!scaleScoreMappings.Any())
            {
                return null;
            }

            if (scaleScoreType == ScaleScoreType.Irt)
            {
                return GetIrtScaleScore(userMark, scaleScoreMappings, x => x.ScaleScore);
            }

            // Raw is the default and covers every type other than Irt.
            return GetRawScaleScore(userMark, scaleScoreMappings, x => x.ScaleScore);
        }

        public static decimal? GetTagScaleScore(decimal userMark, List<ScaleScoreItem> scaleScoreMappings)
        {
            // Tag scores always use the IRT path, so a list with no TagScore values gives null.
            return GetIrtScaleScore(userMark, scaleScoreMappings, x => x.TagScore);
        }

        private static decimal? GetRawScaleScore(decimal userMark, List<ScaleScoreItem> scaleScoreMappings, Func<ScaleScoreItem, decimal?> scalePropertySelector)
        {
            var scaleScoreItems = scaleScoreMappings.Where(x => scalePropertySelector(x).HasValue).ToList();
            if (scaleScoreItems.Count > 0)
            {
                if (userMark < scaleScoreItems.First().RawScore)
                {
                    return scalePropertySelector(scaleScoreItems.First());
                }

                if (userMark > scaleScoreMappings.Last().RawScore)
                {
                    return scalePropertySelector(scaleScoreItems.Last());
                }
            }

            // Unlike the IRT path, the lookup runs over the full list, so entries without a value
            // still count. With 0→100 and 10→none, a mark of 10 ends on the empty entry and
            // throws, while a mark of 12 is above the last entry and gets 100.
            return GetScaleScoreCommon(userMark, scaleScoreMappings, scalePropertySelector);
        }

        private static decimal? GetIrtScaleScore(decimal userMark, List<ScaleScoreItem> scaleScoreMappings, Func<ScaleScoreItem, decimal?> scalePropertySelector)
        {
            var scaleScoreItems = scaleScoreMappings.Where(x => scalePropertySelector(x).HasValue).ToList();
            if (!scaleScoreItems.Any())
            {
                return null;
            }

            if (scaleScoreItems.Count > 0)
            {
                if (userMark < scaleScoreItems.First().RawScore)
                {
                    return scalePropertySelector(scaleScoreItems.First());
                }

                // The upper check uses the last entry of the full list, while the returned score
                // comes from the last valued entry.
                if (userMark > scaleScoreMappings.Last().RawScore)
                {
                    return scalePropertySelector(scaleScoreItems.Last());
                }
            }

            return GetScaleScoreCommon(userMark, scaleScoreItems, scalePropertySelector);
        }

        private static decimal GetScaleScoreCommon(decimal userMark, List<ScaleScoreItem> scaleScoreMappings, Func<ScaleScoreItem, decimal?> scalePropertySelector)
        {
            decimal? scaleScore = null;

            foreach (var entry in scaleScoreMappings)
            {
                if (userMark < entry.RawScore)
                {
                    break;
                }

                scaleScore = scalePropertySelector(entry);
            }

            if (scaleScore.HasValue)
            {
                return scaleScore.Value;
            }

            // Reached when the last entry at or below the mark has no value.
            throw new MarkingScaleScoreMappingException("Invalid scale score mapping");
        }
    }
}
