/*
 * Builds an XML summary of IRT results per domain group. Items are grouped by each domain name
 * they carry, and IrtCalculator computes a theta for every group. A scaled theta is added only for
 * the Normal scale score type. Domain names in the supplied list that no item belongs to are
 * appended with no theta. The result is written as an irtDomain root holding one irtDomainGroup
 * element per group, or null when there are no groups at all.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt;
using Surpass.BusinessLogic.Marking.ExamMarking.Parsers;
using Surpass.BusinessLogic.Marking.ExamMarking.ScaleScoring;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Providers
{
	internal static class IrtDomainResultProvider
	{
		public static XDocument GenerateIrtDomainResult(MarkingSpecification markingSpecification, List<ItemResultWrapper> itemResults, List<string> irtDomains)
		{
			var domainItems = GetDomainItems(itemResults);
			var irtDomainResults = CalculateIrtDomains(markingSpecification, domainItems);
			irtDomainResults.AddRange(GetNoIrtDomains(domainItems, irtDomains));
			return GenerateIrtDomainResult(irtDomainResults);
		}

		private static Dictionary<string, List<ItemResultWrapper>> GetDomainItems(IEnumerable<ItemResultWrapper> itemResults)
		{
			var domainItems = new Dictionary<string, List<ItemResultWrapper>>();
			foreach (var itemResult in itemResults)
			{
				// An item is added to the list of every group it names, so one item can count
				// towards several domain thetas.
				foreach (var domainGroup in itemResult.IrtDomains.IrtDomainGroups)
				{
					if (!domainItems.ContainsKey(domainGroup))
					{
						domainItems.Add(domainGroup, new List<ItemResultWrapper> { itemResult });
					}
					else
					{
						domainItems[domainGroup].Add(itemResult);
					}
				}
			}
			return domainItems;
		}

		private static List<IrtDomainGroupResult> CalculateIrtDomains(MarkingSpecification markingSpecification, Dictionary<string, List<ItemResultWrapper>> domainItems)
		{
			var irtDomainResults = new List<IrtDomainGroupResult>();
			foreach (var domainItem in domainItems.Keys)
			{
				// Theta may come back null; in that case ScaledTheta is also left null.
				var theta = Grading.Irt.IrtCalculator.GetTheta(
					markingSpecification.IrtSettings,
					domainItems[domainItem].Select(x => x.IrtParameters));

				irtDomainResults.Add(new IrtDomainGroupResult
				{
					GroupName = domainItem,
					Theta = theta,
					ScaledTheta =
						markingSpecification.ScaleScoreType == Common.Model.Exams.ScaleScoring.ScaleScoreType.Normal && theta.HasValue
							? ScaleScoreCalculator.GetTagScaleScore(theta.Value, markingSpecification.ScaleScoreMappings)
							: default(decimal?)
				});
			}
			return irtDomainResults;
		}

		/// <summary>
		/// Except returns distinct names not already keyed by items. Example: with irtDomains [A,
		/// B, C] and items in A and D, this adds B and C without values, while D stays from the
		/// item groups.
		/// </summary>
		private static List<IrtDomainGroupResult> GetNoIrtDomains(Dictionary<string, List<ItemResultWrapper>> domainItems, IEnumerable<string> irtDomains)
			=> irtDomains.Except(domainItems.Keys).Select(x => new IrtDomainGroupResult { GroupName = x }).ToList();

		private static XDocument GenerateIrtDomainResult(List<IrtDomainGroupResult> irtDomainGroupResults)
		{
			if (!irtDomainGroupResults.Any())
			{
				// Returns null rather than an empty irtDomain document.
				return null;
			}
			var sb = new StringBuilder();
			var settings = new XmlWriterSettings
			{
				OmitXmlDeclaration = true
			};
			var writer = XmlWriter.Create(sb, settings);
			writer.WriteStartElement("irtDomain");
			foreach (var irtDomainGroupResult in irtDomainGroupResults)
			{
				writer.WriteStartElement("irtDomainGroup");
				writer.WriteAttributeString("name", irtDomainGroupResult.GroupName);
				// A missing theta is written as an empty value attribute, while a missing scaled
				// theta leaves out the scaledValue attribute entirely.
				writer.WriteAttributeString("value", irtDomainGroupResult.Theta.HasValue ? irtDomainGroupResult.Theta.ToString() : "");
				if (irtDomainGroupResult.ScaledTheta.HasValue)
				{
					writer.WriteAttributeString("scaledValue", irtDomainGroupResult.ScaledTheta.ToString());
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			// The writer is never closed, so this flush is what pushes the buffered output into sb
			// before it is parsed.
			writer.Flush();
			return XDocument.Parse(sb.ToString());
		}
	}
}
