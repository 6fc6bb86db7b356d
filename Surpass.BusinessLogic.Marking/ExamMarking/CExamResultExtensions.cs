/*
 * Removes the named attributes from every item element, at any depth, in both the ResultData and
 * ResultDataFull XML of an exam result. The public extension hands each tree to a private
 * overload, which converts the names once and then visits each descendant item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Surpass.Common.Model.Exams.Results.Interfaces;

namespace Surpass.BusinessLogic.Marking.ExamMarking
{
	public static class CExamResultExtensions
	{
		public static void RemoveItemAttributes(this IExamResult examResult, params string[] attributeNames)
		{
			RemoveItemAttributes(examResult.ResultData, attributeNames);
			RemoveItemAttributes(examResult.ResultDataFull, attributeNames);
		}


		private static void RemoveItemAttributes(XElement resultDataXML, string[] attributeNames)
		{
			// A null or empty name list leaves both XML trees untouched.
			if (attributeNames == null ||
				attributeNames.Length == 0)
				return;

			var names = attributeNames.Select(XName.Get).ToArray();

			foreach (var element in GetItemElements(resultDataXML))
			{
				foreach (var name in names)
				{
					var attribute = element.Attribute(name);
					attribute?.Remove();
				}
			}
		}


		private static IEnumerable<XElement> GetItemElements(XElement resultDataXML)
		{
			var items = resultDataXML.Descendants(XName.Get("item"));
			return items;
		}
	}
}
