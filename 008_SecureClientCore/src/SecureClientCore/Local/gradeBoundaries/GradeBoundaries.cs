/*
 * Builds a grade lookup from an XML element. Each selected child node becomes a GradeBoundary; the
 * one whose modifier equals a fixed value is kept as the fail boundary, and the rest go into a
 * list sorted by threshold. getGrade picks scaled or raw marks by marking type, then walks the
 * thresholds upward, returning the highest grade reached or the fail grade.
 */
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using SecureClientCore.Interfaces;
namespace SecureClientCore.Local.gradeBoundaries
{
	internal class GradeBoundaries
	{
		public GradeBoundaries(XmlElement ele)
		{
			var gradeBoundaryElements = ele.SelectNodes(mz.btt(137700));
			_markingType = int.Parse(ele.GetAttribute(mz.btt(137711)));
			_sortedGradeBoundaries = new SortedList<decimal, string>();
			GradeBoundary currentGradeBoundary = null;
			foreach (XmlNode gradeBoundaryNode in gradeBoundaryElements)
			{
				currentGradeBoundary = new GradeBoundary(gradeBoundaryNode);
				if (currentGradeBoundary.Modifier != mz.btt(137725))
				{
					// SortedList.Add throws on a duplicate threshold, so each non-fail boundary
					// needs a distinct value.
					_sortedGradeBoundaries.Add(currentGradeBoundary.GradeBoundaryValue, currentGradeBoundary.GradeName);
				}
				else
				{
					// If several nodes carry the fail modifier, the last one wins.
					_failBoundary = currentGradeBoundary;
				}
			}
		}
		public GradeBoundary FailGradeBoundary
		{
			get { return _failBoundary; }
		}
		public int ExamMarkingType
		{
			get { return _markingType; }
		}
		private readonly SortedList<decimal, string> _sortedGradeBoundaries;
		private readonly GradeBoundary _failBoundary;
		private readonly int _markingType;
		public string getGrade(decimal scaledSittingMarks, decimal rawSittingMarks)
		{
			// Marking type 0 grades on scaled marks; any other value grades on raw marks.
			decimal marks = _markingType == 0 ? scaledSittingMarks : rawSittingMarks;
			var lastGradeBoundary = new KeyValuePair<decimal, string>(_failBoundary.GradeBoundaryValue, _failBoundary.GradeName);
			// Thresholds run in ascending order. With 40 C, 60 B and 80 A, marks of 65 pass 40 and
			// 60, then stop at 80 and give B. Marks of 30 stop at 40 and give the fail grade. A
			// mark equal to a threshold reaches it.
			foreach (var currentGradeBoundary in _sortedGradeBoundaries)
			{
				if (marks < currentGradeBoundary.Key)
				{
					return lastGradeBoundary.Value;
				}
				lastGradeBoundary = currentGradeBoundary;
			}
			return lastGradeBoundary.Value;
		}
	}
	internal class GradeBoundary
	{
		public GradeBoundary(XmlNode ele)
		{
			_grade = ele.Attributes[mz.btt(137726)].Value;
			_modifier = ele.Attributes[mz.btt(137610)].Value;
			// The invariant culture makes a dot the decimal separator on every machine locale.
			_value = decimal.Parse(ele.Attributes[mz.btt(137621)].Value, CultureInfo.InvariantCulture);
		}
		public decimal GradeBoundaryValue
		{
			get { return _value; }
		}
		public string Modifier
		{
			get { return _modifier; }
		}
		public string GradeName
		{
			get { return _grade; }
		}
		private readonly string _grade;
		private readonly string _modifier;
		private readonly decimal _value;
	}
}
