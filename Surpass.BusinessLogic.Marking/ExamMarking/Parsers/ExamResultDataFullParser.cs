using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.Common.Model.Exams.Results;
using Surpass.Common.Model.Exams.Results.Interfaces;
using Surpass.Common.Model.Interfaces;
using Surpass.Common.Model.Items.Results;
using Surpass.Common.Model.Sections;
using Surpass.Common.Model.Sections.Interfaces;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Parsers
{
    /// <summary>
    /// An <see cref="ExamResultData"/> parser that parses a <see cref="XElement"/> of the entire <see cref="IExamResult"/> result element
    /// </summary>
    public class ExamResultDataFullParser : IXElementParsable<IExamResult>
    {
        /// <summary>
        /// Parses <see cref="XElement"/> of the <see cref="ExamResultData"/>
        /// </summary>
        /// <param name="element">The XElement for the <see cref="IExamResult"/></param>
        /// <returns>the <see cref="IExamResult"/></returns>
        public IExamResult ParseXElement(XElement element)
        {
            // The assessment element must exist, because every property below reads from it
            // without a null check.
            ExamResult examResult = new ExamResult
            {
                ScaleScore = element
                        .Element("assessment")
                        .GetAttributeValue<decimal?>("scaleScore"),
                UserMark = element
                        .Element("assessment")
                        .GetAttributeValue<decimal?>("userMark"),
                UserTheta = element
                        .Element("assessment")
                        .GetAttributeValue<decimal?>("userTheta"),
                OriginalScaleScore = element
                        .Element("assessment")
                        .GetAttributeValue<decimal?>("originalScaleScore"),
                UserPercentage = element
                        .Element("assessment")
                        .GetAttributeValue<decimal?>("userPercentage"),
                OriginalGrade = element
                        .Element("assessment")
                        .GetAttributeValue("originalGrade", string.Empty),
                Grade = element
                        .Element("assessment")
                        .GetAttributeValue("grade", string.Empty),
                ItemResults = element
                        .Descendants("section")
                        .Descendants("item")
                        .Select(itemElement => ItemParser.ParseXElement(itemElement).ItemResult)
                        .ToList(),
                PassMark = element
                        .Element("assessment")
                        .GetAttributeValue<decimal?>("passMark"),
                PassLevelType = (EPassLevelType)element
                        .Element("assessment")
                        .GetAttributeValue<int>("passType"),
                TotalMark = element
                        .Element("assessment")
                        .GetAttributeValue<decimal>("totalMark")
            };
            // This must run after ItemResults is filled, because it reads the parsed items.
            processItemsForHumanMarking(examResult);
            return examResult;
        }

        internal IEnumerable<ISectionResult> ParseSections(XElement element, int roundingDecimalPlaces)
        {
            var sectionResults = new List<ISectionResult>();
            // A missing or zero assessment total mark makes every section's percentage of the
            // total 100.
            var assessmentTotalMark = element.Element("assessment").GetAttributeValue("totalMark", decimal.Zero);
            // Descendants also picks up nested sections, so a nested section yields its own
            // result.
            foreach (var sessionElement in element.Element("assessment").Descendants("section"))
            {
                var userMark = sessionElement.GetAttributeValue("userMark", decimal.Zero);
                var userTheta = sessionElement.GetAttributeValue<decimal?>("userTheta");
                var passValue = sessionElement.GetAttributeValue("passValue", false);
                var sectionResult = new SectionResult
                {
                    Id = sessionElement.GetAttributeValue("id", 0),
                    UserMark = userMark,
                    UserTheta = userTheta,
                    UserPercentage = sessionElement.GetAttributeValue("userPercentage", decimal.Zero),
                    UserPercentageTotal = assessmentTotalMark != decimal.Zero
                        ? Common.Model.Utilities.Mathematics.SurpassMath.Round(userMark / assessmentTotalMark * 100, roundingDecimalPlaces, System.MidpointRounding.AwayFromZero)
                        : 100,
                    PassValue = passValue
                };
                sectionResults.Add(sectionResult);
            }
            return sectionResults;
        }

        private void processItemsForHumanMarking(ExamResult examResult)
        {
            var arrayOfItemResults = examResult.ItemResults.Where(x => x.HumanMarked || x.SmartMarked);
            // When unattempted items are auto-marked, smart-marked items that can be auto-marked
            // no longer force human marking.
            if (AutoMarkUnattemptedHumanMarkedItems)
            {
                arrayOfItemResults = examResult.ItemResults
                        .Where(x => x.HumanMarked || (x.SmartMarked && !x.HumanMarkedCanBeAutoMarked));
            }
            var humanToBeMarkedItems = arrayOfItemResults.ToList();
            examResult.HumanMarkingRequired = humanToBeMarkedItems.Any();
            // The cumulative mark is set only when human marking is still required; otherwise it
            // keeps its default.
            if (!examResult.HumanMarkingRequired)
                return;

            //Sum the marks of all scored items to get the cumulative mark.
            var cumulativeMark = decimal.Zero;
            foreach (var itemResult in examResult.ItemResults.Where(x => !x.NonScored))
            {
                // A marker's mark overrides the calculated mark. Non-scored items are left out of
                // the sum.
                cumulativeMark += itemResult.MarkerUserMark ?? itemResult.CalculatedUserMark;
            }
            examResult.CumulativeMark = cumulativeMark;
        }

        /// <summary>
        /// Whether unattempted constructed response items are marked by the computer
        /// </summary>
        public bool AutoMarkUnattemptedHumanMarkedItems { get; }

        /// <summary>
        /// The parser used for the item elements
        /// </summary>
        public ItemParser ItemParser { get; }

        /// <summary>
        /// Constructs an <see cref="ExamResultDataFullParser"/> with a custom item parser
        /// </summary>
        /// <param name="autoMarkUnattemptedHumanMarkedItems">
        /// Set this to true if you want the Unattempted constructed response
        /// items to be marked by the computer 
        /// </param>
        /// <param name="itemParser">the custom item parser</param>
        internal ExamResultDataFullParser(bool autoMarkUnattemptedHumanMarkedItems, ItemParser itemParser)
        {
            AutoMarkUnattemptedHumanMarkedItems = autoMarkUnattemptedHumanMarkedItems;
            ItemParser = itemParser;
        }

        /// <summary>
        /// Constructs an <see cref="ExamResultDataFullParser"/>
        /// </summary>
        /// <param name="autoMarkUnattemptedHumanMarkedItems">
        /// Set this to true if you want the Unattempted constructed response
        /// items to be marked by the computer 
        /// </param>
        public ExamResultDataFullParser(bool autoMarkUnattemptedHumanMarkedItems) : this(autoMarkUnattemptedHumanMarkedItems, new ItemParser())
        {
        }
    }
}
