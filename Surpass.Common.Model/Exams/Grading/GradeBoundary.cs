/*
 * Models a single grade boundary: a grade name and a modifier reached at the decimal Boundary,
 * plus a flag for boundaries that users added themselves. Instances are ordered by Boundary alone.
 */
using System;
using Surpass.Common.Model.Exams.Grading.Interfaces;

namespace Surpass.Common.Model.Exams.Grading
{
    public class GradeBoundary : IGradeBoundary, IComparable
    {
        public GradeBoundary()
        {
        }

        public GradeBoundary(string gradeName, string modifier, decimal boundary, bool isUserCreated)
        {
            GradeName = gradeName;
            Modifier = modifier;
            Boundary = boundary;
            IsUserCreated = isUserCreated;
        }

        public decimal Boundary { get; set; }

        public string Modifier { get; set; }

        public string GradeName { get; set; }

        public bool IsUserCreated { get; set; }

        public string UserCreatedAttribute
        {
            // Returns an XML attribute fragment with a leading space, or an empty string when the
            // boundary is not user-created.
            get { return IsUserCreated ? " userCreated=\"1\"" : string.Empty; }
        }


        /// <summary>
        /// Returns -1, 0 or 1 by comparing Boundary only, so different grades at the same boundary
        /// compare as equal. A null argument or any other type throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            var gradeBoundary = obj as GradeBoundary;
            if (gradeBoundary == null) throw new ArgumentException("obj is not a grade boundary - cannot compare");
            if (Boundary == gradeBoundary.Boundary)
            {
                return 0;
            }
            return Boundary > gradeBoundary.Boundary ? 1 : -1;
        }
    }
}
