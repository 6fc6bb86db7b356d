using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace SecureClientCore.Local.gradeBoundaries {
    internal class GradeBoundaries {
        private readonly SortedList<decimal, string> _sortedGradeBoundaries;
        private readonly GradeBoundary _failBoundary;
        private readonly int _markingType;

        public GradeBoundaries(XmlElement gradeBoundariesElement) {
            XmlNodeList gradeBoundaryNodes = gradeBoundariesElement.SelectNodes(nameof(GradeBoundaries));
            // Selects which score GetGrade compares: 0 uses grade, anything else uses actualGrade.
            _markingType = int.Parse(gradeBoundariesElement.GetAttribute("type"));
            _sortedGradeBoundaries = new SortedList<decimal, string>();
            GradeBoundary gb;
            foreach (XmlNode node in gradeBoundaryNodes) {
                // A later "<" node replaces an earlier one; a repeated boundary value makes
                // SortedList.Add throw.
                gb = new GradeBoundary(node);
                
                //If the modifier is "<" gb will become the fail boundary, gb otherwise
                if (gb.Modifier.Equals("<")) _failBoundary = gb;
                else _sortedGradeBoundaries.Add(gb.GradeBoundaryValue, gb.GradeName);
            }
        }

        public GradeBoundary FailGradeBoundary {
            get { return _failBoundary; }
        }

        public int ExamMarkingType {
            get { return _markingType; }
        }

        /* Grade has 5 decimal place when it is calculated, however, the system was
         * previously caculating grade as truncation (for example, grade boundary is 30 and grade
         * should be 29.9999... , however, grade was calculated as 29.9999, thus giving wrong grade.
         * This had caused system problem because it is hard to decide what should be the appropriate
         * number of decimal place when grade is calculated as truncated. 
         * As a result, grade is calculated without truncating. Grade boundary now has 5 decimal places, same as calculated grade.
         * Small problem: In the example above, observed grade now will be 30 instead of 29.
         */
        public string GetGrade(decimal grade, decimal actualGrade) {

            decimal gradeNum;
            if (_markingType == 0) {
                gradeNum = grade;
            } else {
                gradeNum = actualGrade;
            }
            // Start at the fail grade, so a score below every other boundary gets its name.
            KeyValuePair<decimal, string> gradeLevel = new KeyValuePair<decimal, string>(_failBoundary.GradeBoundaryValue, _failBoundary.GradeName);
            
            // Keys ascend, and a boundary is reached when gradeNum equals it. E.g. with 40 "C" and
            // 60 "B": 59.99 gives "C", 60 gives "B", 30 gives the fail name.
            foreach (KeyValuePair<decimal, string> item in _sortedGradeBoundaries) {
                if (gradeNum < item.Key) {
                    return gradeLevel.Value;
                } else {
                    gradeLevel = item;
                }
            }
            
            // Reached when gradeNum meets the highest boundary, or when no boundaries exist
            // besides the fail one.
            return gradeLevel.Value;
        }
         
    }

    internal class GradeBoundary {
        private readonly string _grade;
        private readonly string _modifier;
        private readonly decimal _value;

        public GradeBoundary(XmlNode gradeBoundaryNode) {
            _grade = gradeBoundaryNode.Attributes["grade"].Value;
            // Invariant culture so a '.' separator parses the same on every machine.
            _value = decimal.Parse(gradeBoundaryNode.Attributes["value"].Value, CultureInfo.InvariantCulture);
            _modifier = gradeBoundaryNode.Attributes["modifier"].Value;
        }

        public decimal GradeBoundaryValue {
            get { return _value; }
        }

        public string Modifier {
            get { return _modifier; }
        }

        public string GradeName {
            get { return _grade; }
        }
    }
}
