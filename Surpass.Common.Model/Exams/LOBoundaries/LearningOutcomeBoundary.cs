/*
 * Holds one learning outcome boundary: an id, a name, an integer value and a default flag. It is
 * serializable data only.
 */
using System;

namespace Surpass.Common.Model.Exams.LOBoundaries
{
    [Serializable]
    public class LearningOutcomeBoundary
    {
        public int Id { get; set; }
        public string LOName { get; set; }
        public int Value { get; set; }
        public bool Default { get; set; }
    }
}
