using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Models;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.Common.Model.Exams.Enums;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Providers
{
	/// <summary>
	/// Provides a way to retrieve the section information of a formatted test definition xml
	/// </summary>
	internal class SectionProvider
	{
		private readonly XElement _structureXml;
		private const string assessmentElement = "assessment";
		private const string sectionElement = "section";
		private const string sectionIdAttribute = "id";
		private const string sectionPassValue = "passLevelValue";
		private const string sectionPassType = "passLevelType";

		public SectionProvider(XElement structureXml)
		{
			_structureXml = structureXml;
		}

		/// <summary>
		/// Returns a list of <see cref="Section"/> based upon information contained in a formatted test definition xml
		/// </summary>
		public List<Section> GetSections()
		{
			// Only sections that sit directly under the assessment element are returned. A missing
			// id becomes 0, a missing pass value becomes zero, and a missing pass type becomes the
			// enum default.
			return
					_structureXml
						.Element(assessmentElement)
						.Elements(sectionElement)
						.Select(x => new Section(
								x.GetAttributeValue(sectionIdAttribute, 0),
								x.GetAttributeValue(sectionPassValue, decimal.Zero),
								x.GetAttributeValue(sectionPassType, default(EExamPassType))))
						.ToList();
		}
	}
}
