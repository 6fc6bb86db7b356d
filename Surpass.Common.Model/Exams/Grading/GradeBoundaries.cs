/*
 * Holds an exam's grade boundaries, its marking type and the details of the last edit, and renders
 * several of these as ready-made XML attribute fragments. The constructor passes every argument
 * through its property setter, so the boundary list is sorted and the marking type string is
 * parsed on the way in. EditedUserName, EditedDateTime and AwardedGrade take raw text but return
 * either an attribute fragment with a leading space or an empty string. The matching *Value
 * properties return the raw text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using Surpass.Common.Model.Exams.Enums;
using Surpass.Common.Model.Exams.Grading.Interfaces;

namespace Surpass.Common.Model.Exams.Grading
{
    public class GradeBoundaries : IGradeBoundaries
    {
        #region Constructors
        public GradeBoundaries(bool isAdjustedGradeBoundary, GradeBoundary failGradeBoundary, List<GradeBoundary> gradeBoundaries, string markingType, string editedUserName = "", string editedDateTime = "", string previousGrade = "", string awardedGrade = "")
        {
            IsAdjustedGradeBoundary = isAdjustedGradeBoundary;
            FailGradeBoundary = failGradeBoundary;
            // This goes through the sorting setter, so gradeBoundaries must not be null, because
            // OrderBy throws on a null source.
            SortedGradeBoundaries = gradeBoundaries;
            // This is the only way the constructor sets ExamMarkingType; see
            // PassLevelTypeAttribute for how the string is read.
            PassLevelTypeAttribute = markingType;
            EditedUserName = editedUserName;
            EditedDateTime = editedDateTime;
            PreviousGrade = previousGrade;
            AwardedGrade = awardedGrade;
        }
        #endregion

        #region properties
        public bool IsAdjustedGradeBoundary { get; set; }
        public GradeBoundary FailGradeBoundary { get; set; }
        public string PreviousGrade { get; set; }
        public List<GradeBoundary> SortedGradeBoundaries
        {
            get { return _sortedGradeBoundaries; }
            set
            {
                _sortedGradeBoundaries = value;
                // Replaces the assigned list with a new list sorted ascending by Boundary. Later
                // changes to the caller's list are not seen here, and items added through the
                // getter are not re-sorted. Items with equal boundaries keep their order.
                _sortedGradeBoundaries = _sortedGradeBoundaries.OrderBy(x => x.Boundary).ToList();
            }
        }

        private EExamPassType _markingType;
        public EExamPassType ExamMarkingType
        {
            get { return _markingType; }
            set { _markingType = value; }
        }

        public string PassLevelTypeAttribute
        {
            // Writes the enum's number, not its name; for example, Percent becomes "1".
            get { return ((int)ExamMarkingType).ToString(CultureInfo.InvariantCulture); }
            // Enum.TryParse accepts names or numbers and is case-sensitive. "1", "Percent" and
            // "Percentage" all give Percent, while "percent" fails and leaves Score (0).
            set { Enum.TryParse(value, out _markingType); }
        }

        public string AdjustedGradeBoundariesAttribute
        {
            get { return IsAdjustedGradeBoundary ? "1" : "0"; }
        }

        private string _editedUserName;
        public string EditedUserName
        {
            // Copy from EditedUserNameValue, not from this getter, or the fragment gets wrapped
            // twice.
            get { return string.IsNullOrEmpty(_editedUserName) ? string.Empty : string.Format(CultureInfo.InvariantCulture, " EditedUserName=\"{0}\"", SecurityElement.Escape(_editedUserName)); }
            set { _editedUserName = value; }
        }
        public string EditedUserNameValue { get { return _editedUserName; } }

        private string _editedDateTime;
        public string EditedDateTime
        {
            get { return string.IsNullOrEmpty(_editedDateTime) ? string.Empty : string.Format(CultureInfo.InvariantCulture, " EditedDateTime=\"{0}\"", _editedDateTime); }
            set { _editedDateTime = value; }
        }
        public string EditedDateTimeValue { get { return _editedDateTime; } }

        private string _awardedGrade;
        public string AwardedGrade
        {
            get { return string.IsNullOrEmpty(_awardedGrade) ? string.Empty : string.Format(CultureInfo.InvariantCulture, " awardedGrade=\"{0}\"", SecurityElement.Escape(_awardedGrade)); }
            set { _awardedGrade = value; }
        }
        public string AwardedGradeValue { get { return _awardedGrade; } }

        private List<GradeBoundary> _sortedGradeBoundaries;
        #endregion
    }
}
