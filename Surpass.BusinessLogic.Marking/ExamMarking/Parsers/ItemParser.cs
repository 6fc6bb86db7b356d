/*
 * Turns one item element of a result XML into an ItemResultWrapper. ParseXElement first fills an
 * ItemResult from the element's attributes. It then uses that result to work out the re-marked and
 * re-scored flags and the item mark. It also reads the viewing time and item type, the optional
 * IRT_A/IRT_B/IRT_C parameters and every IRT domain attribute, and wraps all of them together.
 * Missing or unreadable numeric values fall back to defaults instead of stopping the parse.
 */
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt;
using Surpass.BusinessLogic.Marking.PageMarking.Model;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.Common.Model.Interfaces;
using Surpass.Common.Model.Items;
using Surpass.Common.Model.Items.Results;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Parsers
{
	/// <summary>
	/// An <see cref="ItemResult"/> and item details parser
	/// </summary>
	public class ItemParser : IXElementParsable<ItemResultWrapper>
	{
		/// <summary>
		/// Anchored at both ends, so it matches an attribute name like "IRT_Domain_3" but not
		/// "IRT_Domain_" or "IRT_Domain_3a".
		/// </summary>
		public static readonly Regex IrtDomainRegex = new Regex("^(IRT_Domain_[\\d]+)$");
		/// <summary>
		/// Parses <see cref="XElement"/> of the <see cref="ItemResultWrapper"/>
		/// </summary>
		/// <param name="element">The XElement for the <see cref="ItemResultWrapper"/></param>
		/// <returns>the <see cref="ItemResultWrapper"/></returns>
		public ItemResultWrapper ParseXElement(XElement element)
		{
			// When an attribute is missing, TotalMark defaults to 1 and UserMark to 0, and ID and
			// Name become empty strings.
			var myItemResult = new ItemResult
			{
				ID = element.GetAttributeValue<string>("id") ?? string.Empty,
				MarkerUserMark = element.GetAttributeValue<decimal?>("markerUserMark"),
				MarkingType = (EItemMarkingType)System.Convert.ToInt32(element.GetAttributeValue<int>("markingType")),
				Name = element.GetAttributeValue<string>("name") ?? string.Empty,
				TotalMark = element.GetAttributeValue("totalMark", decimal.One),
				NonScored = element.GetAttributeValue("nonScored", false),
				Attempted = element.GetAttributeValue("userAttempted", false),
				UserMark = element.GetAttributeValue("userMark", decimal.Zero),
				Version = element.GetAttributeValue("version", 0)
			};

			// This has to run after myItemResult is built, because the re-mark test reads its
			// HumanMarked and MarkerUserMark.
			var wasItemRemarked = ItemWasRemarked(element, myItemResult);
			var wasItemRescored = ItemWasRescored(element);
			var itemMark = GetItemMark(myItemResult, wasItemRemarked, wasItemRescored);
			// The TryParse result is ignored, so a non-integer viewingTime leaves userTotalTime at
			// 0.
			int.TryParse(element.Attribute("viewingTime").Value, out var userTotalTime);

			// Stays 0 when the type attribute is absent or is not an integer, and is then cast to
			// EItemType as it stands.
			var itemType = 0;
			if (element.Attribute("type") != null)
			{
				// old xmls donot have this field
				int.TryParse(element.Attribute("type").Value, out itemType);
			}

			var irtParameters = ParseRawIrtParameters(element);
			var irtDomains = ParseIrtDomains(element);
			return new ItemResultWrapper(myItemResult, itemMark, userTotalTime, (EItemType)itemType, irtParameters, irtDomains);
		}

		private bool ItemWasRemarked(XElement itemElement, ItemResult myItemResult)
		{
			// An item counts as re-marked if reMarked is exactly "1", or if it is not human-marked
			// but still carries a marker mark.
			return AttributeValueEquals(itemElement, "reMarked", "1") ||
					(!myItemResult.HumanMarked && myItemResult.MarkerUserMark.HasValue);
		}

		private bool ItemWasRescored(XElement itemElement)
		{
			return AttributeValueEquals(itemElement, "rescored", "1");
		}

		/// <summary>
		/// Gets the item mark out of the <see cref="ItemResult"/>, using the
		/// marker's mark where a machine markable item was re-marked but not re-scored
		/// </summary>
		/// <param name="itemResult">The given <see cref="ItemResult"/></param>
		/// <param name="wasItemRemarked">Whether the item was re-marked</param>
		/// <param name="wasItemRescored">Whether the item was re-scored</param>
		/// <returns>the item mark</returns>
		private decimal GetItemMark(ItemResult itemResult, bool wasItemRemarked, bool wasItemRescored)
		{
			// Any marking type other than the three handled below keeps a mark of 0.
			var mark = decimal.Zero;
			switch (itemResult.MarkingType)
			{
				case EItemMarkingType.MachineMarkable:
					// Example: a machine-markable item that was re-marked but not re-scored, with
					// MarkerUserMark 2, gets 2. If it was also re-scored, the calculated mark is
					// used instead.
					if (wasItemRemarked && !wasItemRescored)
					{
						mark = itemResult.MarkerUserMark ?? decimal.Zero;
					}
					else
						mark = itemResult.CalculatedUserMark;
					break;

				case EItemMarkingType.HumanMarkable:
				case EItemMarkingType.HumanMarkableWithAutoMark:
					mark = itemResult.MarkerUserMark ?? itemResult.CalculatedUserMark;
					break;
			}
			return mark;

		}
		private ItemRawIrtParameters ParseRawIrtParameters(XElement element)
		{
			var itemIrtA = element.GetAttributeValue<string>("IRT_A");
			var itemIrtB = element.GetAttributeValue<string>("IRT_B");
			var itemIrtC = element.GetAttributeValue<string>("IRT_C");

			// A missing or unparsable parameter becomes null rather than 0, which is what lets
			// IsIrt and the IRT defaults tell "absent" apart from zero.
			var a = decimal.TryParse(itemIrtA, out var irtA);
			var b = decimal.TryParse(itemIrtB, out var irtB);
			var c = decimal.TryParse(itemIrtC, out var irtC);
			return new ItemRawIrtParameters
			{
				IrtA = a ? irtA : default(decimal?),
				IrtB = b ? irtB : default(decimal?),
				IrtC = c ? irtC : default(decimal?)
			};
		}

		private IrtDomains ParseIrtDomains(XElement element)
		{
			var irtDomainGroups = new System.Collections.Generic.List<string>();
			foreach (var attribute in element.Attributes())
			{
				if (IrtDomainRegex.IsMatch(attribute.Name.ToString()))
				{
					// The attribute value, not its name, is stored as the domain group. An item
					// with several matching attributes belongs to several groups.
					irtDomainGroups.Add(attribute.Value);
				}
			}
			return new IrtDomains(irtDomainGroups);
		}

		private static bool AttributeValueEquals(XElement itemElement, string attributeName, string value)
		{
			var attribute = itemElement.Attribute(XName.Get(attributeName));

			// The comparison is exact and ordinal, so only the string "1" counts; "true" or " 1"
			// do not.
			return attribute != null && string.Equals(attribute.Value, value);
		}
	}
}
