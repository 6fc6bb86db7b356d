/*
 * Turns one item result element into per-learning-outcome results, one for each name in its
 * pipe-separated LO attribute, and each reads the same item attributes. Results are dropped when
 * the item is non-scored, when the outcome name is empty, or when the item id is listed in the
 * optional ignore document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking.LearningOutcomes;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.Common.Model.Interfaces;
using Surpass.Common.Model.Items;

namespace Surpass.BusinessLogic.Marking.LearningOutcomes.Parsers
{
	internal class LearningOutcomeItemResultDataParser : IXElementParsable<List<LearningOutcomeItemResult>>
	{
		private XDocument m_ignoredItemListXml;


		public LearningOutcomeItemResultDataParser(XDocument ignoreItemListXml = null)
		{
			m_ignoredItemListXml = ignoreItemListXml;
		}


		public List<LearningOutcomeItemResult> ParseXElement(XElement element)
		{
			// The ignored ids are the text of every item element in that document, and they are
			// rebuilt on each call; with no document, nothing is ignored.
			var itemsToIgnore = m_ignoredItemListXml != null
				? m_ignoredItemListXml.Descendants("item").Select(item => item.Value).ToList()
				: new List<string>();

			// For LO="A||B" the split gives A, an empty name, then B, so two results remain; an
			// empty LO value gives one empty name and so an empty list.
			return element
				.GetAttributeValue("LO", string.Empty)
				.Split('|')
				.Select(lo =>
				{
					return new LearningOutcomeItemResult()
					{
						ID = element.GetAttributeValue("id", string.Empty),
						MarkerUserMark = element.GetAttributeValue<decimal?>("markerUserMark", null),
						MarkingType = (EItemMarkingType)Convert.ToInt32(element.GetAttributeValue("markingType", 0)),
						Name = element.GetAttributeValue("name", string.Empty),
						TotalMark = element.GetAttributeValue("totalMark", decimal.Zero),
						NonScored = element.GetAttributeValue("nonScored", false),
						Attempted = element.GetAttributeValue("userAttempted", false),
						UserMark = element.GetAttributeValue("userMark", decimal.Zero),
						Version = element.GetAttributeValue("version", 0),
						LOName = lo
					};
				})
				.Where(x => !string.IsNullOrEmpty(x.LOName) && !x.NonScored && !itemsToIgnore.Contains(x.ID))
				.ToList();
		}
	}
}
