/*
 * Holds learning outcome settings: an integer threshold with a list of named boundaries. It is
 * serializable data with no logic.
 */
using System;
using System.Collections.Generic;

namespace Surpass.Common.Model.Exams.LOBoundaries
{
    [Serializable]
    public class LearningOutcome
    {
        public int LOThreshold { get; set; }
        public IEnumerable<LearningOutcomeBoundary> LearningOutcomeBoundaries { get; set; }      
    }
}
