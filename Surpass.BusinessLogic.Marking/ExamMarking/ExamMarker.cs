/*
 * Marks an exam result held as XML. For each section it parses the items, sums the scored marks
 * (with best-of item limits, section selectors and optional IRT theta), and then settles the exam
 * pass, close and grade values and a scale score. ConstructResultDataXml streams a summary exam
 * document through an XmlWriter into ResultDataDocBuilder. ConstructFullResultDataXml then writes
 * that summary and the item responses back into the structure element, which the parser turns into
 * an ExamResult. The rescoring entry point rewrites the result first and then re-enters the main
 * MarkExam. The mutable rounding-places field is set at the start of each marking call and read by
 * every later rounding step.
 */
using Surpass.BusinessLogic.Marking.ExamMarking.SectionSelector;
using Surpass.BusinessLogic.Marking.ExamMarking.ScaleScoring;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Interfaces;
using Surpass.BusinessLogic.Marking.ExamMarking.LearningOutcomes.Interfaces;
using Surpass.BusinessLogic.Marking.ExamMarking.Parsers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

using Surpass.BusinessLogic.Marking.Exceptions;
using Surpass.BusinessLogic.Marking.Utility.XDocumentHelpers;

using Surpass.Common.Model.Exams;
using Surpass.Common.Model.Exams.Results.Interfaces;
using Surpass.Common.Model.Exams.Enums;
using Surpass.Common.Model.Exams.ScaleScoring;
using Surpass.Common.Model.Exams.Grading;
using Surpass.Common.Model.Exams.Grading.Interfaces;
using Surpass.Common.Model.Exams.Results;
using Surpass.Common.Model.Items;
using Surpass.Common.Model.Items.Results;
using Surpass.Common.Model.Sections;
using Surpass.Common.Model.Utilities.Mathematics;
using Surpass.Common.Model.Sections.Enums;

using Surpass.BusinessLogic.Marking.ExamMarking.Grading;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Parsers;
using Surpass.BusinessLogic.Marking.ExamMarking.Providers;
using Surpass.BusinessLogic.Marking.ExamMarking.LearningOutcomes;
using Surpass.BusinessLogic.Marking.ExamMarking.ResultBuilder;
using Surpass.BusinessLogic.Marking.ExamMarking.Rounding;
using Surpass.BusinessLogic.Marking.ExamMarking.Scoring;

using Surpass.BusinessLogic.Marking.Utility;
using Surpass.BusinessLogic.Marking.ExamMarking.SectionPool;

namespace Surpass.BusinessLogic.Marking.ExamMarking
{
    /// <summary>
    /// Holds the configuration fixed at construction. Only m_roundingDecimalPlaces changes
    /// afterwards, and each marking entry point resets it before any rounding happens.
    /// </summary>
    public class ExamMarker : Interfaces.IExamMarker
    {
        /// <summary>
        /// Rounding places given at construction. Each spec-driven call passes this value to the
        /// custom rounding helper as the fallback, and being readonly it is never replaced by
        /// per-exam settings.
        /// </summary>
        private readonly int m_defaultRoundingDecimalPlaces;
        /// <summary>
        /// The close-boundary type and value are used only at the end of ConstructResultDataXml,
        /// where they are handed to the result builder and to CloseValueProvider.
        /// </summary>
        private readonly int m_reporting_CloseBoundaryType;
        private readonly double m_reporting_CloseBoundaryValue;
        private readonly IGradeCalculator m_gradeCalculator;
        private readonly ILearningOutcomeManager m_learningOutcomeManager;
        /// <summary>
        /// Built in the constructor around the unattempted-marking flag. It parses the full result
        /// XML into an ExamResult and its section results, and it supplies the item parser used
        /// during summing.
        /// </summary>
        private readonly ExamResultDataFullParser m_examResultParser;
        private readonly ExamRescoringHelper m_examRescoringHelper;
        /// <summary>
        /// This is the same object as the result parser's ItemParser, so item parsing while summing
        /// and in the final parse goes through one instance.
        /// </summary>
        private readonly ItemParser _itemParser;
        private readonly ICustomRounding m_customRounding;
        /// <summary>
        /// Working rounding places. Every SurpassMath.Round call in this class reads this field, so
        /// it must be assigned before ConstructResultDataXml or the grid summing runs.
        /// </summary>
        private int m_roundingDecimalPlaces;

        /// <summary>
        /// Constructor of the ExamMarker
        /// </summary>
        /// <param name="percentageRoundingDecimalPlaces">Number of decimal places to be rounded to, used with Mathematics.Round method</param>
        /// <param name="reporting_CloseBoundaryType">For close marking, calculate a grade as close using absolute values (1) or percentage values (0) </param>
        /// <param name="reporting_CloseBoundaryValue">For close marking, calculate a grade if pass mark is below the threshold.</param>
        /// <param name="autoMarkUnattemptedHumanMarkedQuestions">Defines whether or not to mark 0 mark for unattempted human marked questions</param>
        public ExamMarker(int percentageRoundingDecimalPlaces, int reporting_CloseBoundaryType, double reporting_CloseBoundaryValue, bool autoMarkUnattemptedHumanMarkedQuestions)
            : this(percentageRoundingDecimalPlaces, reporting_CloseBoundaryType, reporting_CloseBoundaryValue, autoMarkUnattemptedHumanMarkedQuestions, new GradeCalculator(), new LearningOutcomeManager(), new CustomRounding())
        {
        }

        /// <summary>
        /// Template strings that are parsed into empty elements: the wrapper for combined item
        /// responses, and the root, per-item and item-id nodes of the marked metadata built by
        /// getMarkedMetaData.
        /// </summary>
        private readonly String m_itemResponsesRootNodeXmlStructure = "<itemList></itemList>";
        private readonly String m_markedMetaDataRootNodeXmlStructure = "<markedMetaData></markedMetaData>";
        private readonly String m_itemNodeXmlStructure = "<Item></Item>";
        private readonly String m_itemIdNodeXmlStructure = "<ItemID></ItemID>";

        /// <summary>
        /// Constructor of the ExamMarker
        /// </summary>
        /// <param name="percentageRoundingDecimalPlaces">Number of decimal places to be rounded to, used with Mathematics.Round method</param>
        /// <param name="reporting_CloseBoundaryType">For close marking, calculate a grade as close using absolute values (1) or percentage values (0) </param>
        /// <param name="reporting_CloseBoundaryValue">For close marking, calculate a grade if pass mark is below the threshold.</param>
        /// <param name="autoMarkUnattemptedHumanMarkedQuestions">Defines whether or not to mark 0 mark for unattempted human marked questions</param>
        internal ExamMarker(int percentageRoundingDecimalPlaces, int reporting_CloseBoundaryType, double reporting_CloseBoundaryValue, bool autoMarkUnattemptedHumanMarkedQuestions,
            IGradeCalculator gradeCalculator, ILearningOutcomeManager learningOutcomeManager, ICustomRounding customRounding)
        {
            m_examRescoringHelper = new ExamRescoringHelper();
            this.m_defaultRoundingDecimalPlaces = this.m_roundingDecimalPlaces = percentageRoundingDecimalPlaces;
            this.m_reporting_CloseBoundaryType = reporting_CloseBoundaryType;
            this.m_reporting_CloseBoundaryValue = reporting_CloseBoundaryValue;
            this.m_gradeCalculator = gradeCalculator;
            this.m_learningOutcomeManager = learningOutcomeManager;
            // The unattempted-marking flag reaches marking only through this parser and the item
            // parser it exposes.
            this.m_examResultParser = new ExamResultDataFullParser(autoMarkUnattemptedHumanMarkedQuestions);
            _itemParser = m_examResultParser.ItemParser;
            this.m_customRounding = customRounding;
        }

        /// <summary>
        /// Executes re-scoring on existing exam result to produce a modified exam result.
        /// </summary>
        /// <param name="resultDataFull">An ERF object, the existing exam result.</param>
        /// <param name="markingSpecification">The rescoring and marking configuration object.</param>
        /// <returns></returns>
        public IExamResult MarkExam(XElement resultDataFull, MarkingSpecification markingSpecification)
        {
            // Checked before the rescoring helper runs, because the rescoring rule is read from
            // the spec and the spec is modified further down.
            if (markingSpecification == null)
            {
                throw new ArgumentNullException("MarkingSpecification");
            }

            // The rule is copied to a local so it can be passed by ref. The helper may replace it,
            // and the item rules of the returned rule supply the raw responses below.
            var rescoringRuleToPass = markingSpecification.ExamRescoringRule;
            var modifiedResultDataFull = m_examRescoringHelper.applyRescoringRules(resultDataFull, ref rescoringRuleToPass);

            // Metadata is built from the original result, not the rescored one: one Item/ItemID
            // node per item id under assessment/section/item, with no markerUserMark children.
            // copyMarkedMetadata can therefore only write zero marks taken from item attributes.
            var markedMetadata = getMarkedMetaData(resultDataFull, "id", this.m_itemNodeXmlStructure, this.m_markedMetaDataRootNodeXmlStructure, "section", "assessment", "item", this.m_itemIdNodeXmlStructure);

            // With the null-conditional chain, a rule that has no item rules leaves itemResponses
            // null, and combineXElementList then receives null rather than an empty list.
            var itemResponses = rescoringRuleToPass.ItemRescoringrules?.Select(x => x.ItemCandidateResult.RawResponse)?.ToList();
            var itemResponseElement = XDocumentHelper.combineXElementList(itemResponses, m_itemResponsesRootNodeXmlStructure);
            // The spec is changed in place, so after the call the caller's object carries
            // ReScoring, the combined responses and PassPercentage -1. The value -1 stops
            // ConstructResultDataXml from replacing the pass mark with a percentage.
            markingSpecification.MarkingMethodology = EExamMarkingMethodolgy.ReScoring;
            markingSpecification.ItemResponses = itemResponseElement;
            markingSpecification.PassPercentage = -1;

            // The rescored element serves as both structure and result data. The string round-trip
            // gives an independent XDocument, so the in-place writes to the structure element in
            // ConstructFullResultDataXml do not reach the result-data copy.
            var rescoredResults = MarkExam(modifiedResultDataFull, XDocument.Parse(modifiedResultDataFull.ToString()), new XDocument(markedMetadata), markingSpecification);
            rescoredResults.RemoveItemAttributes("rescored");
            return rescoredResults;
        }

        /// <summary>
        /// This method marks an Exam Result provided XML describing the structure of the marked assessment, and an XML marking specification.
        /// </summary>
        /// <param name="markedStructureDoc">XML of the structure of the exam being marked.</param>
        /// <param name="resultDataDoc">XML of the exam result.</param>
        /// <param name="markedMetadataDoc">XML of the exam results marked metadata.</param>
        /// <param name="markingSpecification">The exam marking specification containing various exam configuration settings.</param>
        ///
        /// <returns>IExamResult representing the result of the marking session.</returns>
        public IExamResult MarkExam(XElement markedStructureDoc, XDocument resultDataDoc, XDocument markedMetadataDoc, MarkingSpecification markingSpecification)
        {
            if (markingSpecification == null)
            {
                throw new ArgumentNullException("MarkingSpecification");
            }

            //set custom rounding setting
            m_roundingDecimalPlaces = m_customRounding.SetCustomRoundingDecimalPlaces(markingSpecification.RoundingSettings, m_defaultRoundingDecimalPlaces);

            // Outputs of the summary pass: the ignored best-of items, the exam percentage, the
            // pass and close flags, and any IRT domain results.
            XDocument ignoredItemList;
            decimal examPercentage;
            bool passValue;
            bool closeValue;
            XDocument irtDomains;
            // Builds the summary exam document. When the spec carries new grade boundaries, it
            // also appends them to the gradeBoundaryData of the result data or of the structure,
            // which ConstructFullResultDataXml later reconciles.
            var resultDataXml = ConstructResultDataXml(markedStructureDoc, resultDataDoc, markedMetadataDoc, markingSpecification, out ignoredItemList, out examPercentage, out passValue, out closeValue, out irtDomains);

            // The summary is passed as a string and reparsed. markedStructureDoc is changed in
            // place and returned, so the structure element given by the caller becomes the full
            // result.
            var fullResultDataXml = ConstructFullResultDataXml(markedStructureDoc, resultDataXml.ToString(), markingSpecification.ItemResponses, irtDomains, markingSpecification.SectionPoolInfo);

            // The cast relies on the parser returning the concrete ExamResult, whose
            // SectionResults setter is needed next. Section results are rounded with the working
            // rounding places.
            var examResult = (ExamResult)this.m_examResultParser.ParseXElement(fullResultDataXml);
            examResult.SectionResults = this.m_examResultParser.ParseSections(fullResultDataXml, this.m_roundingDecimalPlaces).ToList();

            // Learning outcomes run only when they are configured and the exam total mark reaches
            // LOThreshold; for example, threshold 10 with a total of 8 skips this block.
            // LOItemResults is copied from the manager at the end either way.
            if (markingSpecification.LearningOutcome != null && examResult.TotalMark >= (decimal)markingSpecification.LearningOutcome.LOThreshold)
            {
                this.m_learningOutcomeManager.Initialise(markingSpecification.MarkingMethodology, markingSpecification.LearningOutcome, fullResultDataXml, ignoredItemList, this.m_roundingDecimalPlaces);
                this.m_learningOutcomeManager.ResultData = resultDataXml;
                XElement gradeBoundaryData;
                // Boundaries in the result data take precedence. Otherwise the structure must
                // contain a gradeBoundaryData element, or First throws.
                if (resultDataDoc != null && resultDataDoc.Descendants("gradeBoundaryData").Any())
                {
                    gradeBoundaryData = resultDataDoc.Descendants("gradeBoundaryData").First();
                }
                else
                {
                    gradeBoundaryData = markedStructureDoc.Descendants("gradeBoundaryData").First();
                }
                // Takes the first boundary set explicitly marked adjustedGradeBoundaries="0". Sets
                // without the attribute are skipped, and the node is null when none match.
                XElement gradeBoundariesNode = gradeBoundaryData.Descendants("gradeBoundaries").FirstOrDefault(gradeBoundary =>
                {
                    XAttribute adjusted = gradeBoundary.Attribute("adjustedGradeBoundaries");
                    return (adjusted != null && adjusted.Value == "0");
                });
                this.m_learningOutcomeManager.UpdateGrade(gradeBoundariesNode, passValue);
                // The exam passes only if it passed on marks and the manager also reports a pass,
                // so the learning-outcome step can turn a pass into a fail but never a fail into a
                // pass.
                passValue = passValue && this.m_learningOutcomeManager.IsPass;
                // Both documents are read back from the manager after UpdateGrade, and the result
                // is rebuilt from them.
                resultDataXml = this.m_learningOutcomeManager.ResultData;
                fullResultDataXml = this.m_learningOutcomeManager.ResultFullData;
                // Reparsed from the LO-updated XML, section results included.
                examResult = (ExamResult)this.m_examResultParser.ParseXElement(fullResultDataXml);
                examResult.SectionResults = this.m_examResultParser.ParseSections(fullResultDataXml, this.m_roundingDecimalPlaces).ToList();
            }

            // Percentage, pass and close values come from the summary pass (with pass possibly
            // narrowed above), not from the parsed XML.
            examResult.ResultData = resultDataXml.Root;
            examResult.ResultDataFull = fullResultDataXml;
            examResult.IgnoredItemList = ignoredItemList;
            examResult.ExamPercentage = examPercentage;
            examResult.PassValue = passValue;
            examResult.CloseValue = closeValue;
            examResult.LOItemResults = this.m_learningOutcomeManager.LOItemResults;
            return examResult;
        }

        /// <summary>
        /// This method only works for grids, calculates UserMark and UserPercentage
        /// </summary>
        /// <param name="markedStructureDoc">XML of the structure of the exam being marked.</param>
        /// <param name="roundingDecimalPlaces">Number of decimal places to round the percentage to</param>
        /// <returns></returns>
        public IExamResult MarkExam(XElement markedStructureDoc, int roundingDecimalPlaces)
        {
            // Follows the same section summing as ConstructResultDataXml, but reads each section's
            // userMark and totalMark attributes directly instead of parsing items. It needs no
            // marking specification.
            IExamResult examResult = new ExamResult();
            decimal userMark = 0, totalMark = 0, originalMark = 0;
            m_roundingDecimalPlaces = roundingDecimalPlaces;
            Dictionary<int, SectionSelectorTracker> sectionSelectorTrackers = new Dictionary<int, SectionSelectorTracker>();
            foreach (var sectionSelectorNode in markedStructureDoc.Descendants("SectionSelector"))
            {
                // Both attributes must exist and hold integers, or int.Parse throws. A repeated
                // sectionSelectorID makes Dictionary.Add throw.
                int myID = int.Parse(sectionSelectorNode.Attribute("sectionSelectorID").Value);
                int myRequiredSections = int.Parse(sectionSelectorNode.Attribute("requiredSections").Value);
                SectionSelectorTracker newSectionSelectorTracker = new SectionSelectorTracker(myID, myRequiredSections);
                sectionSelectorTrackers.Add(myID, newSectionSelectorTracker);
            }
            foreach (var sectionNode in markedStructureDoc.Descendants("section"))
            {
                decimal sectionUserMark = 0;
                decimal sectionTotalMark = 0;

                XAttribute sectionSelectorIdAttribute = sectionNode.Attribute("sectionSelectorId");
                // Sections with a missing or empty selector id get -1 and are always marked.
                // Sections under a selector count only when selected="1".
                int sectionSelectorId = (sectionSelectorIdAttribute == null || String.IsNullOrEmpty(sectionSelectorIdAttribute.Value)) ? -1 : int.Parse(sectionSelectorIdAttribute.Value);
                var sectionSelected = (sectionNode.Attribute("selected"));
                bool writeSectionSelected = sectionSelected != null;
                bool mySectionSelected = (writeSectionSelected && sectionSelected.Value == "1");
                if (sectionSelectorId != -1 && mySectionSelected)
                {
                    // Counts selected sections per selector. A selector id with no SectionSelector
                    // node throws KeyNotFoundException.
                    sectionSelectorTrackers[sectionSelectorId].AddSelectedSection();
                }
                var markSection = (sectionSelectorId == -1 || (sectionSelectorId != -1 && mySectionSelected));
                // A section that is not marked contributes 0 to both sums, and its mark attributes
                // are never read.
                sectionUserMark = markSection ? Convert.ToDecimal(sectionNode.Attribute("userMark").Value) : 0;
                sectionTotalMark = markSection ? Convert.ToDecimal(sectionNode.Attribute("totalMark").Value) : 0;

                userMark += sectionUserMark;
                totalMark += sectionTotalMark;
            }

            foreach (var tracker in sectionSelectorTrackers.Values)
            {
                // Pads the total for required sections the candidate did not select. For example,
                // 3 required, 2 selected and 10 marks per section add 10. Trackers with no
                // per-section total add nothing.
                totalMark = (tracker.TotalMarksPerSection != null) ? totalMark + (tracker.RequiredSections - tracker.SectionsSelectedCount) * Convert.ToDecimal(tracker.TotalMarksPerSection) : totalMark;
            }

            // The percentage uses the unrounded mark. With 2 places, 7.555 of 10 gives a mark of
            // 7.56 but a percentage of 75.55, not the 75.6 the rounded mark would give.
            originalMark = userMark;
            userMark = SurpassMath.Round(userMark, m_roundingDecimalPlaces, MidpointRounding.AwayFromZero);
            decimal examPercentage = 0;
            // A zero total leaves the percentage at 0 instead of dividing by zero.
            if (totalMark > 0)
            {
                examPercentage = SurpassMath.Round((originalMark / totalMark) * 100, m_roundingDecimalPlaces, MidpointRounding.AwayFromZero);
            }

            examResult.UserMark = userMark;
            examResult.UserPercentage = examPercentage;

            return examResult;
        }

        /// <summary>
        /// Construct the fully populated XML.
        /// </summary>
        /// <param name="markedStructureDoc">The XML of the structure of the exam being marked.</param>
        /// <param name="markedSummaryXml">Summary XML string data.</param>
        /// <param name="itemResponseDoc">Item responses.</param>
        /// <param name="irtDomains">Item Response Theory domain details. Optional.</param>
        /// <returns>Updated XElement markedStructureDoc.</returns>
        internal XElement ConstructFullResultDataXml(XElement markedStructureDoc, String markedSummaryXml, XElement itemResponseDoc, XDocument irtDomains, ExamFormPoolInfo poolInfo)
        {
            // Reparses the summary text. Its root carries the exam-level attributes copied below,
            // and its section elements carry the per-section values.
            XDocument markedSummaryDoc = XDocument.Parse(markedSummaryXml);

            //Exam node
            XElement assessmentNode = markedStructureDoc.Descendants("assessment").First();
            XElement examNode = markedSummaryDoc.Descendants("exam").First();
            if (assessmentNode != null)
            {
                // Each of these attributes must exist on the summary root, or .Value throws
                // NullReferenceException. userTheta is optional and is copied only when present.
                assessmentNode.SetAttributeValue("originalPassMark", markedSummaryDoc.Root.Attribute("originalPassMark").Value);
                assessmentNode.SetAttributeValue("originalPassType", markedSummaryDoc.Root.Attribute("originalPassType").Value);
                assessmentNode.SetAttributeValue("passMark", markedSummaryDoc.Root.Attribute("passMark").Value);
                assessmentNode.SetAttributeValue("passType", markedSummaryDoc.Root.Attribute("passType").Value);
                assessmentNode.SetAttributeValue("totalMark", markedSummaryDoc.Root.Attribute("totalMark").Value);
                assessmentNode.SetAttributeValue("userMark", markedSummaryDoc.Root.Attribute("userMark").Value);
                assessmentNode.SetAttributeValue("userPercentage", markedSummaryDoc.Root.Attribute("userPercentage").Value);
                if (markedSummaryDoc.Root.Attribute("userTheta") != null)
                {
                    assessmentNode.SetAttributeValue("userTheta", markedSummaryDoc.Root.Attribute("userTheta").Value);
                }
                assessmentNode.SetAttributeValue("originalPassValue", markedSummaryDoc.Root.Attribute("originalPassValue").Value);
                assessmentNode.SetAttributeValue("passValue", markedSummaryDoc.Root.Attribute("passValue").Value);
                //add grade
                assessmentNode.SetAttributeValue("originalGrade", markedSummaryDoc.Root.Attribute("originalGrade").Value);
                assessmentNode.SetAttributeValue("grade", markedSummaryDoc.Root.Attribute("grade").Value);
                // The scale score pair is copied only when the summary has scaleScore, and
                // originalScaleScore must then exist too.
                if (examNode != null && markedSummaryDoc.Root.Attribute("scaleScore") != null)
                {
                    assessmentNode.SetAttributeValue("scaleScore", markedSummaryDoc.Root.Attribute("scaleScore").Value);
                    assessmentNode.SetAttributeValue("originalScaleScore", markedSummaryDoc.Root.Attribute("originalScaleScore").Value);
                }

                //Each Section Node
                foreach (var sectionNode in markedSummaryDoc.Descendants("section"))
                {
                    string mySectionID = sectionNode.Attribute("id").Value;
                    var section = assessmentNode.Descendants("section").Single(sectionNode1 => sectionNode1.Attribute("id") != null && sectionNode1.Attribute("id").Value == mySectionID);
                    section.SetAttributeValue("totalMark", sectionNode.Attribute("totalMark").Value);
                    section.SetAttributeValue("userMark", sectionNode.Attribute("userMark").Value);
                    section.SetAttributeValue("userPercentage", sectionNode.Attribute("userPercentage").Value);
                    if (sectionNode.Attribute("userTheta") != null)
                    {
                        section.SetAttributeValue("userTheta", sectionNode.Attribute("userTheta").Value);
                    }
                    section.SetAttributeValue("passValue", sectionNode.Attribute("passValue").Value);
                    section.SetAttributeValue("itemsToMark", sectionNode.Attribute("itemsToMark").Value);

                    // if this section has a pool name, get it and add it to the section node
                    if (!String.IsNullOrWhiteSpace(mySectionID))
                    {
                        if (poolInfo != null)
                            if (poolInfo.Pools != null)
                                if (poolInfo.Pools.Any())
                                {
                                    PoolInfo poolForSection = poolInfo.Pools.Where(p => p.SectionIds != null).FirstOrDefault(p => p.SectionIds.Contains((long.Parse(mySectionID))));
                                    if (poolForSection != null)
                                        section.SetAttributeValue("poolName", poolForSection.Name);
                                }
                    }
                }

                //Each Item Node
                foreach (var myItemElement in markedStructureDoc.Descendants("item"))
                {
                    string myItemRef = myItemElement.Attribute("id").Value;
                    string myItemVersion = myItemElement.Attribute("version").Value;
                    try
                    {
                        // Single throws when zero or several responses match. The catch below
                        // absorbs that, leaving the structure item without response data.
                        XElement myResultItemElement =
                                     itemResponseDoc.Descendants("item")
                                     .Single(itemNode => itemNode.Attribute("ref") != null
                                     && itemNode.Attribute("ref").Value == myItemRef
                                     && itemNode.Attribute("ver") != null
                                     && itemNode.Attribute("ver").Value == myItemVersion);
                        if (myResultItemElement != null)
                        {
                            //Copy data to use in Marked Exam View if <p> exists in full result data
                            if (myResultItemElement.Element("p") != null)
                            {
                                XElement myResultItemPValue = myResultItemElement.Element("p");
                                // Only an xmlns attribute with an empty value is dropped. A
                                // non-empty one stays on the p element that is copied across.
                                if (myResultItemPValue.Attribute("xmlns") != null)
                                {
                                    XAttribute myResultItemPValueAttribute = myResultItemPValue.Attribute("xmlns");
                                    if (myResultItemPValueAttribute.Value == "")
                                    {
                                        myResultItemPValueAttribute.Remove();
                                    }
                                }
                            }
                            //Remove existing P - Lets add our own.
                            if (myItemElement.Element("p") != null)
                            {
                                XElement myItemItemPValue = myItemElement.Element("p");
                                myItemItemPValue.Remove();
                            }
                            // ToList takes a snapshot of the children first. Adding an element
                            // that already has a parent adds a copy, so the response document
                            // keeps its own children.
                            myResultItemElement.Elements().ToList().ForEach(subNode => myItemElement.Add(subNode));
                        }
                    }
                    catch (Exception e)
                    {
                        string myMessage = e.Message;
                        //Do Nothing here Item Not found, there will be no response
                    }
                }
            }
            else
            {
                throw new MarkingStructureXmlException("Assessment Node Not Found in markedStructureDoc");
            }

            //Update the newSectionBoundaries in received XML into the stored XML.
            XElement gradeBoundaryData = (markedSummaryDoc.Descendants("gradeBoundaryData")).First();
            // if results are present for another marking methodology check for grade boundaries
            if (gradeBoundaryData != null)
            {
                //populate list with new grade boundaries
                List<XElement> gradeBoundaries = gradeBoundaryData.Elements("gradeBoundaries").ToList();

                XElement originalGradeBoundaryData = (markedStructureDoc.Descendants("gradeBoundaryData")).First();
                if (originalGradeBoundaryData != null)
                {
                    //populate list with original grade boundaries
                    List<XElement> newGradeBoundaries = originalGradeBoundaryData.Elements("gradeBoundaries").ToList();
                    if (gradeBoundaries.Count() != newGradeBoundaries.Count())
                    {
                        // RemoveAll also clears the attributes of gradeBoundaryData itself, and
                        // each summary set is then added as a deep copy.
                        originalGradeBoundaryData.RemoveAll();
                        foreach (var gradeBoundary in gradeBoundaries)
                        {
                            var newElement = new XElement(gradeBoundary);
                            originalGradeBoundaryData.Add(newElement);
                        }
                    }
                }
            }
            if ((markedStructureDoc.Descendants("irtDomain") != null))
            {
                // Existing irtDomain elements are removed first, so marking the same structure
                // again does not leave old domain results beside the new ones.
                markedStructureDoc.Descendants("irtDomain").Remove();
            }

            // Add item response theory data
            if (irtDomains != null)
            {
                // The domain root is appended after the structure's last child node, so the
                // structure element needs at least one child.
                markedStructureDoc.LastNode.AddAfterSelf(irtDomains.Root);
            }

            return markedStructureDoc;
        }

        /// <summary>
        /// Writes the summary: one exam element holding gradeBoundaryData, then each section's
        /// totals with its items nested inside. The written text is handed to ResultDataDocBuilder,
        /// which receives the exam totals, pass values, close settings, grade and scale score. The
        /// out values carry the ignored best-of items, percentage, pass and close flags, and IRT
        /// domains.
        /// </summary>
        internal XDocument ConstructResultDataXml(XElement markedStructureDoc, XDocument resultDataDoc, XDocument markedMetadataDoc, MarkingSpecification markingSpecification, out XDocument ignoredItemList, out decimal examPercentage, out bool passValue, out bool closeValue, out XDocument irtDomains)
        {
            var optimisedBuilder = new StringBuilder();
            // Without a declaration, the string holds only the exam element, which the builder and
            // later parsing read as the document root.
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true };

            var optimisedXmlWriter = XmlWriter.Create(optimisedBuilder, settings);

            closeValue = false;

            //Obtain BOUNDARIES
            var existingGradeBoundaryProvider = new GradeBoundaryProvider(resultDataDoc, markedStructureDoc);
            var priorResultsProvider = new OriginalThresholdProvider(existingGradeBoundaryProvider);

            //Overwrite values for new revised passmarks.

            decimal examPassMark;
            EExamPassType examPassType;
            // Non-standard marking takes the current pass mark and type from the result data's
            // assessment. A failed TryParse leaves 0 and the enum's zero value. Standard marking
            // uses the original threshold.
            if (markingSpecification.MarkingMethodology != EExamMarkingMethodolgy.Standard)
            {
                XElement assessment = resultDataDoc.Descendants("assessment").First();
                Decimal.TryParse(assessment.Attribute("passMark").Value, out examPassMark);
                Enum.TryParse<EExamPassType>(assessment.Attribute("passType").Value, out examPassType);
            }
            else
            {
                examPassMark = priorResultsProvider.GetPassMark();
                examPassType = priorResultsProvider.GetPassType();
            }

            // The original threshold is always read, so originalPassMark, originalPassType and the
            // original pass value follow the stored boundaries whatever overrides are applied.
            var myOriginalExamPassMark = priorResultsProvider.GetPassMark();
            var myOriginalExamPassType = priorResultsProvider.GetPassType();


            var projectValues = markedStructureDoc.Elements("project");
            // Overrides apply in order: a spec pass percentage other than -1 replaces the mark,
            // and then new grade boundaries replace it again with their fail boundary and marking
            // type.
            if (markingSpecification.PassPercentage != -1)
            {
                examPassMark = markingSpecification.PassPercentage;
                examPassType = EExamPassType.PassPercentage;
            }
            if (markingSpecification.GradeBoundaries != null)
            {
                ProcessNewGradeBoundaries(markedStructureDoc, resultDataDoc, markingSpecification.GradeBoundaries, markingSpecification.MarkingMethodology, ref examPassMark, ref examPassType);
            }

            optimisedXmlWriter.WriteStartElement("exam");

            optimisedXmlWriter.WriteAttributeString("passMark", examPassMark.ToString(CultureInfo.InvariantCulture));
            optimisedXmlWriter.WriteAttributeString("passType", ((int)examPassType).ToString());
            optimisedXmlWriter.WriteAttributeString("originalPassMark", myOriginalExamPassMark.ToString(CultureInfo.InvariantCulture));
            optimisedXmlWriter.WriteAttributeString("originalPassType", ((Int32)myOriginalExamPassType).ToString());


            #region Grade Boundaries

            // Boundary sets are copied attribute by attribute. Every grade must carry modifier,
            // value and description.
            if (existingGradeBoundaryProvider.GradeBoundaryRoot != null)
            {
                optimisedXmlWriter.WriteStartElement("gradeBoundaryData");
                foreach (var gradeBoundaries in existingGradeBoundaryProvider.GradeBoundaryRoot.Descendants("gradeBoundaries"))
                {
                    optimisedXmlWriter.WriteStartElement("gradeBoundaries");
                    optimisedXmlWriter.WriteAttributeString("passLevelType", gradeBoundaries.Attribute("passLevelType").Value);
                    //ON-30580
                    if (markingSpecification.MarkingMethodology != EExamMarkingMethodolgy.Standard)
                    {
                        var adjustedGradeValue = "0";
                        var adjustedGradeBoundaryAttribute = gradeBoundaries.Attribute("adjustedGradeBoundaries");
                        if (adjustedGradeBoundaryAttribute != null)
                        {
                            adjustedGradeValue = adjustedGradeBoundaryAttribute.Value;
                        }
                        optimisedXmlWriter.WriteAttributeString("adjustedGradeBoundaries", adjustedGradeValue);
                    }
                    else
                    {
                        optimisedXmlWriter.AddAttributeFromXmlNode(gradeBoundaries, "adjustedGradeBoundaries", "0", true);
                    }
                    optimisedXmlWriter.AddAttributeFromXmlNode(gradeBoundaries, "EditedUserName", String.Empty, false);
                    optimisedXmlWriter.AddAttributeFromXmlNode(gradeBoundaries, "EditedDateTime", String.Empty, false);
                    optimisedXmlWriter.AddAttributeFromXmlNode(gradeBoundaries, "previousGrade", String.Empty, false);
                    optimisedXmlWriter.AddAttributeFromXmlNode(gradeBoundaries, "awardedGrade", String.Empty, false);
                    // Only grade elements directly under each set are copied, and userCreated is
                    // the one optional grade attribute.
                    foreach (var gradeBoundarie in gradeBoundaries.Elements("grade"))
                    {
                        optimisedXmlWriter.WriteStartElement("grade");
                        optimisedXmlWriter.WriteAttributeString("modifier", gradeBoundarie.Attribute("modifier").Value);
                        optimisedXmlWriter.WriteAttributeString("value", gradeBoundarie.Attribute("value").Value);
                        optimisedXmlWriter.WriteAttributeString("description", gradeBoundarie.Attribute("description").Value);
                        if (gradeBoundarie.Attribute("userCreated") != null)
                        {
                            optimisedXmlWriter.WriteAttributeString("userCreated", gradeBoundarie.Attribute("userCreated").Value);
                        }
                        optimisedXmlWriter.WriteEndElement();
                    }
                    optimisedXmlWriter.WriteEndElement();
                }

                optimisedXmlWriter.WriteEndElement();
            }
            #endregion

            #region Sum Sections

            var examUserMark = 0M;
            var examTotalMark = 0M;
            var allElements = new List<ItemResultWrapper>();
            var irtDomainGroups = new List<string>();

            int sectionScore;
            // Both flags start at pass and drop to 0 once any marked section fails.
            // myExamPassValue is later decided again by the exam pass type, while
            // mySectionsPassValue feeds only the close calculation.
            int myExamPassValue = 1;
            int mySectionsPassValue = 1;

            int examTotalTimeSpent = 0;

            // Same tracker setup as in the grid overload. Here the trackers later pad
            // examTotalMark for required sections the candidate did not select.
            Dictionary<int, SectionSelectorTracker> sectionSelectorTrackers = new Dictionary<int, SectionSelectorTracker>();
            foreach (var sectionSelectorNode in markedStructureDoc.Descendants("SectionSelector"))
            {
                int myID = int.Parse(sectionSelectorNode.Attribute("sectionSelectorID").Value);
                int myRequiredSections = int.Parse(sectionSelectorNode.Attribute("requiredSections").Value);
                SectionSelectorTracker newSectionSelectorTracker = new SectionSelectorTracker(myID, myRequiredSections);
                sectionSelectorTrackers.Add(myID, newSectionSelectorTracker);
            }

            // Each section writes its own section element directly under exam, with its item
            // elements nested inside.
            foreach (var sectionElement in markedStructureDoc.Descendants("section"))
            {
                decimal sectionUserMark = 0;
                decimal userSectionScalePassMark = 0;

                XAttribute sectionSelectorIdAttribute = sectionElement.Attribute("sectionSelectorId");
                int sectionSelectorId = (sectionSelectorIdAttribute == null || String.IsNullOrEmpty(sectionSelectorIdAttribute.Value)) ? -1 : int.Parse(sectionSelectorIdAttribute.Value);

                var sectionSelected = (sectionElement.Attribute("selected"));
                bool writeSectionSelected = sectionSelected != null;
                bool mySectionSelected = (writeSectionSelected && sectionSelected.Value == "1");
                if (sectionSelectorId != -1 && mySectionSelected)
                {
                    sectionSelectorTrackers[sectionSelectorId].AddSelectedSection();
                }
                var markSection = (sectionSelectorId == -1 || (sectionSelectorId != -1 && mySectionSelected));

                // Every section must have name, passLevelValue, passLevelType and itemsToMark
                // attributes. Values that do not parse become 0.
                var headerNameAttribute = sectionElement.Attribute("name").Value;
                var userMark = default(decimal);
                var totalMark = default(decimal);

                decimal.TryParse(sectionElement.Attribute("passLevelValue").Value, out userSectionScalePassMark);
                Int32.TryParse(sectionElement.Attribute("passLevelType").Value, out sectionScore);

                int userSectionPassValue = 0;
                Int32 userTotalTime = 0;
                Int32 myItemsToMark;
                Int32.TryParse(sectionElement.Attribute("itemsToMark").Value, out myItemsToMark);
                // Best-of marking applies only when itemsToMark is non-zero and differs from the
                // count of all the section's items, non-scored ones included. For 5 items,
                // itemsToMark of 5 or 0 marks everything.
                var isLimitedItemMarking = myItemsToMark != 0 && myItemsToMark != sectionElement.Descendants("item").Count();
                var itemsThatGotMarkedElements = string.Empty;

                //writeAttributes
                optimisedXmlWriter.WriteStartElement("section");
                optimisedXmlWriter.WriteAttributeString("id", sectionElement.Attribute("id").Value);
                optimisedXmlWriter.WriteAttributeString("passMark", userSectionScalePassMark.ToString());
                optimisedXmlWriter.WriteAttributeString("passType", sectionScore.ToString());
                // The section name is written only for standard marking.
                if (markingSpecification.MarkingMethodology == EExamMarkingMethodolgy.Standard)
                {
                    optimisedXmlWriter.WriteAttributeString("name", headerNameAttribute);
                }

                // Items are parsed once and reused for the totals, the time and the per-item
                // output below.
                List<ItemResultWrapper> sectionItems = sectionElement.Descendants("item").Select(_itemParser.ParseXElement).ToList();
                // Time counts every item, including non-scored and best-of-ignored ones, and
                // includes sections that are not marked.
                userTotalTime = sectionItems.Sum(x => x.UserTotalTime);
                examTotalTimeSpent += userTotalTime;

                // Non-scored items are excluded, under best-of marking too.
                List<ItemResultWrapper> processedSectionItems = sectionItems.Where(x => !x.ItemResult.NonScored).ToList();
                if (isLimitedItemMarking)
                {
                    // Best-of marking ranks the scored items by mark and keeps the top
                    // itemsToMark; with marks 4, 3, 1 and itemsToMark 2 the section scores 7.
                    processedSectionItems =
                        processedSectionItems.OrderByDescending(x => x.Mark)
                            .Take(myItemsToMark).ToList();
                    // The comma-joined ids are split again later and matched whole, so "1" is not
                    // taken as marked because "12" is.
                    itemsThatGotMarkedElements = String.Join(",", processedSectionItems.Select(x => x.ItemResult.ID));
                }
                // Unselected selector sections score 0 of 0, so they do not affect the exam sums
                // before padding.
                userMark = markSection ? processedSectionItems.Sum(x => x.Mark) : 0;
                totalMark = markSection ? processedSectionItems.Sum(x => x.ItemResult.TotalMark) : 0;
                bool includeTheta = false;
                decimal? theta = null;
                if (markSection)
                {
                    // Theta uses only the IRT items among the counted ones. The same items feed
                    // the exam-level theta through allElements, which therefore collects items
                    // from marked sections only.
                    var irtFilteredItems = processedSectionItems.Where(x => x.IsIrt).ToList();
                    includeTheta = markingSpecification.IrtSettings != null && irtFilteredItems.Any();
                    if (includeTheta)
                    {
                        var irtParameters = irtFilteredItems.Select(x => x.IrtParameters).ToList();
                        theta = IrtCalculator.GetTheta(markingSpecification.IrtSettings, irtParameters);
                    }

                    allElements.AddRange(irtFilteredItems);

                    //capture a list of the irtdomains for all items so that it can be added as a node in full results
                    var irtDomainTags = processedSectionItems.Where(x => x.IrtDomains.HasValue).SelectMany(x => x.IrtDomains.IrtDomainGroups);
                    irtDomainGroups.AddRange(irtDomainTags);
                }
                // A theta-typed section writes userTheta even without IRT settings or IRT items,
                // and then writes it as an empty string.
                bool writeTheta = includeTheta || sectionScore == (int)SectionPassType.Theta;

                if (sectionSelectorId != -1 && sectionSelected != null)
                {
                    // Called for every selector section that carries a selected attribute, chosen
                    // or not, with its counted scored total. An unselected section therefore still
                    // reports its size here while scoring 0 above.
                    sectionSelectorTrackers[sectionSelectorId].SetTotalMarksPerSectionIfNull(processedSectionItems.Sum(x => x.ItemResult.TotalMark));
                }
                examUserMark += userMark;
                examTotalMark += totalMark;

                // The percentage uses the unrounded section mark, while the pass check and output
                // use the rounded one. With 2 places, 4.995 of 10 gives a mark of 5.00 and 49.95
                // percent, so a mark pass mark of 5 passes while a 50 percent pass mark fails.
                sectionUserMark = userMark;
                userMark = SurpassMath.Round(userMark, m_roundingDecimalPlaces, MidpointRounding.AwayFromZero);
                decimal sectionPerCentage = 0;
                if (totalMark > 0)
                {
                    sectionPerCentage = SurpassMath.Round((sectionUserMark / totalMark) * 100, m_roundingDecimalPlaces, MidpointRounding.AwayFromZero);
                }
                // A section that is not marked gets -1, which is written as an empty passValue and
                // is not counted as a fail.
                userSectionPassValue = markSection ? getSectionPassValue(userMark, userSectionScalePassMark, sectionScore, sectionPerCentage, theta) : -1;

                if (userSectionPassValue == 0)
                {
                    myExamPassValue = 0;
                    mySectionsPassValue = 0;
                }

                writeSectionAttributes(optimisedXmlWriter, userMark, totalMark, userSectionPassValue, userTotalTime, myItemsToMark, sectionPerCentage, sectionSelectorId, mySectionSelected, writeSectionSelected , writeTheta, theta);

                // Items are written in structure order. Because wrappers are looked up by id,
                // items sharing an id all reuse the first parsed wrapper.
                foreach (var myItemElement in sectionElement.Descendants("item"))
                {
                    string itemId = myItemElement.GetAttributeValue<string>("id", null);
                    var wrapper = sectionItems.First(x => x.ItemResult.ID == itemId);
                    var item = wrapper.ItemResult;
                    CopyItemElementAttributes(wrapper, optimisedXmlWriter, myItemElement);

                    // Ignored best-of items are flagged markingIgnored="1", and
                    // checkExamResultDataForBestOfItemMarking later lists exactly these items.
                    if (isLimitedItemMarking && !itemsThatGotMarkedElements.Split(',').Contains(item.ID))
                    {
                        optimisedXmlWriter.WriteAttributeString("markingIgnored", "1");
                    }
                    optimisedXmlWriter.WriteAttributeString("nonScored", item.NonScored ? "1" : "0");

                    // if there are any MarkedMetadata_<LearningOutcome> attributes on the item then use find the name and maxMark
                    // and map those <markerUserMark> values onto the displayName and maxMark.
                    copyMarkedMetadata(itemId, myItemElement, optimisedXmlWriter, markedMetadataDoc != null ? markedMetadataDoc.Root : null, markedStructureDoc, projectValues);

                    // The item is closed only here, so the mark elements from copyMarkedMetadata
                    // end up as children of the item.
                    optimisedXmlWriter.WriteEndElement();
                }
                optimisedXmlWriter.WriteEndElement();
            }

            // Padding runs after all sections, when SectionsSelectedCount is final. For example, 2
            // required, 1 selected and 20 marks per section add 20 to the exam total.
            foreach (var tracker in sectionSelectorTrackers.Values)
            {
                examTotalMark = (tracker.TotalMarksPerSection != null) ? examTotalMark + (tracker.RequiredSections - tracker.SectionsSelectedCount) * Convert.ToDecimal(tracker.TotalMarksPerSection) : examTotalMark;
            }

            // Captures the section-based pass flag and the unrounded mark before the pass-type
            // rules and rounding change them.
            var myOriginalExamPassValue = myExamPassValue;
            var myOriginalExamUserMark = examUserMark;
            // As for sections, the percentage uses the unrounded exam mark while the mark
            // comparison uses the rounded one.
            examUserMark = SurpassMath.Round(examUserMark, m_roundingDecimalPlaces, MidpointRounding.AwayFromZero);
            examPercentage = 0;
            if (examTotalMark > 0)
            {
                examPercentage = SurpassMath.Round((myOriginalExamUserMark / examTotalMark) * 100, m_roundingDecimalPlaces, MidpointRounding.AwayFromZero);
            }


            decimal? examTheta = null;
            // The exam theta is computed once from every IRT item in the marked sections together,
            // not from the section thetas.
            var includeExamTheta = markingSpecification.IrtSettings != null && allElements.Any();
            if (includeExamTheta)
            {
                var irtParameters = allElements.Select(x => x.IrtParameters).ToList();
                examTheta = IrtCalculator.GetTheta(markingSpecification.IrtSettings, irtParameters);
            }

            //passvalue exam element
            // determine a potential overall exam pass value
            IEnumerable<ESectionOutcome> sectionOutcomes = markedStructureDoc.Descendants("section").Select(s => s.Attribute("outcome")).Where(a => a != null && !String.IsNullOrEmpty(a.Value)).Select(a => (ESectionOutcome)(int)a);
            int? potentialExamPassValue = null;
            if (sectionOutcomes.Contains(ESectionOutcome.Fail))
            {
                // A Fail outcome anywhere fails the exam (0); otherwise a Pass outcome passes it (1).
                potentialExamPassValue = 0;
            }
            else if (sectionOutcomes.Contains(ESectionOutcome.Pass))
            {
                potentialExamPassValue = 1;
            }

            // For mark and percentage types, a section outcome overrides everything, including
            // failed sections. Without an outcome, every marked section must pass and the rounded
            // mark or percentage must reach the pass mark. Theta ignores outcomes and needs a
            // theta value. Any other pass type keeps the section-based flag.
            if (examPassType == EExamPassType.TotalMark)
            {
                if (potentialExamPassValue == null)
                {
                    myExamPassValue = (((myExamPassValue == 1) && (examUserMark >= examPassMark)) ? 1 : 0);
                }
                else
                {
                    myExamPassValue = potentialExamPassValue.Value;
                }
            }
            else if (examPassType == EExamPassType.PassPercentage)
            {
                if (potentialExamPassValue == null)
                {
                    myExamPassValue = (((myExamPassValue == 1) && (examPercentage >= examPassMark)) ? 1 : 0);
                }
                else
                {
                    myExamPassValue = potentialExamPassValue.Value;
                }
            }
            else if (examPassType == EExamPassType.Theta)
            {
                myExamPassValue = (((myExamPassValue == 1) && (examTheta != null && (examTheta >= examPassMark))) ? 1 : 0);
            }

            // Closes the exam element and flushes, so the StringBuilder holds the complete summary
            // before the builder reads it.
            optimisedXmlWriter.WriteEndElement();
            optimisedXmlWriter.Flush();

            #endregion

            //Copy markedStructure to documentBelow, Add new totalMark attribute
            var builder = new ResultDataDocBuilder(optimisedBuilder.ToString(), markingSpecification, examPassType, resultDataDoc);
            builder.WithScore(examTotalMark, examUserMark, examPercentage, examTheta, includeExamTheta);
            builder.WithPassValue(myExamPassValue);

            // The original pass value is recomputed against the original threshold only for
            // standard marking, and it ignores section outcomes. Other methodologies never call
            // WithOriginalPassValue.
            if (markingSpecification.MarkingMethodology == EExamMarkingMethodolgy.Standard)
            {
                if (myOriginalExamPassType == EExamPassType.TotalMark)
                {
                    myOriginalExamPassValue = (((myOriginalExamPassValue == 1) && (examUserMark >= myOriginalExamPassMark)) ? 1 : 0);
                }
                else if (myOriginalExamPassType == EExamPassType.PassPercentage)
                {
                    myOriginalExamPassValue = (((myOriginalExamPassValue == 1) && (examPercentage >= myOriginalExamPassMark)) ? 1 : 0);
                }
                else if (myOriginalExamPassType == EExamPassType.Theta)
                {
                    myOriginalExamPassValue = (((myOriginalExamPassValue == 1) && (examTheta != null && (examTheta >= myOriginalExamPassMark))) ? 1 : 0);
                }
                builder.WithOriginalPassValue(myOriginalExamPassValue);
            }

            builder.WithTotalTimeSpent(examTotalTimeSpent);
            builder.WithCloseBoundary(m_reporting_CloseBoundaryType, m_reporting_CloseBoundaryValue);
            builder.WithUpdateOriginalPassValue();

            //CLOSE
            closeValue = new CloseValueProvider(examTotalMark, examPercentage, mySectionsPassValue, examTheta, builder).GetCloseValue(m_reporting_CloseBoundaryType, m_reporting_CloseBoundaryValue, markingSpecification.MarkingMethodology, examPassType, examPassMark, myExamPassValue, myOriginalExamPassType, myOriginalExamPassMark, myOriginalExamPassValue);

            //GRADE
            var originalGradeBoundaries = existingGradeBoundaryProvider.GetOriginalGradeBoundaries(true);
            var fieldToUseForGrade = "";
            if (potentialExamPassValue == null)
            {
                fieldToUseForGrade = m_gradeCalculator.CalculateGrade(originalGradeBoundaries, examUserMark, examPercentage, examTheta, myOriginalExamPassValue);
            }
            else
            {
                if (potentialExamPassValue == 0)
                {
                    fieldToUseForGrade = originalGradeBoundaries.FailGradeBoundary.GradeName;
                }
                else
                {
                    fieldToUseForGrade = originalGradeBoundaries.SortedGradeBoundaries.OrderBy(g => g.Boundary).First().GradeName;
                }
            }

            builder.WithGrade(fieldToUseForGrade);

            //ScaleScore
            decimal? scaleScore = null;
            // The scale score input is the theta for theta scaling and the rounded user mark
            // otherwise. A null theta skips scaling, and a null score is still passed to the
            // builder.
            var calculatedTestScore = (markingSpecification.ScaleScoreType == ScaleScoreType.Theta) ? examTheta : (decimal?)examUserMark;
            // Remarking computes a scale score only when the result data's assessment already has
            // one. Other methodologies compute it whenever an input exists.
            if (((markingSpecification.MarkingMethodology != EExamMarkingMethodolgy.Remarking) || ((markingSpecification.MarkingMethodology == EExamMarkingMethodolgy.Remarking &&
                resultDataDoc.Descendants("assessment").First().Attribute("scaleScore") != null)))
                && calculatedTestScore != null)
            {
                scaleScore = GetScaleScore(calculatedTestScore.Value, markingSpecification);
            }

            builder.WithScaleScore(calculatedTestScore, scaleScore);

            //AwardedGradeValue
            var adjustedGradeBoundaries = existingGradeBoundaryProvider.GetAdjustedGradeBoundaries();
            if (adjustedGradeBoundaries != null)
            {
                if (potentialExamPassValue == null)
                {
                    fieldToUseForGrade = m_gradeCalculator.CalculateGrade(adjustedGradeBoundaries, examUserMark, examPercentage, examTheta, myExamPassValue);
                }
                builder.WithAdjustedGrade(fieldToUseForGrade);
            }
            var resultDataFull = builder.Release();

            //Get ignored items Document
            ignoredItemList = checkExamResultDataForBestOfItemMarking(resultDataFull);

            // Check for irt domain results
            irtDomains = IrtDomainResultProvider.GenerateIrtDomainResult(markingSpecification, allElements, irtDomainGroups);

            passValue = myExamPassValue == 1;
            return resultDataFull;
        }

        /// <summary>
        /// Runs the full summary pass only to read totals: the exam total from the exam element and
        /// each section's total. Then every section under a selector is raised to the highest total
        /// among that selector's sections.
        /// </summary>
        internal ExamMarkInfo GetTotalMark(XElement markedStructureDoc, XDocument resultDataDoc, XDocument markedMetadataDoc, MarkingSpecification markingSpecification)
        {
            if (markingSpecification == null)
            {
                throw new ArgumentNullException("MarkingSpecification");
            }

            //set custom rounding setting
            m_roundingDecimalPlaces = m_customRounding.SetCustomRoundingDecimalPlaces(markingSpecification.RoundingSettings, m_defaultRoundingDecimalPlaces);

            XDocument ignoredItemList;
            decimal examPercentage;
            bool passValue;
            bool closeValue;
            XDocument irtDomains;
            var resultData = ConstructResultDataXml(markedStructureDoc, resultDataDoc, markedMetadataDoc, markingSpecification, out ignoredItemList, out examPercentage, out passValue, out closeValue, out irtDomains);

            // resultData.Element returns the root when it is named exam. Missing totals read as 0.
            var asessment = resultData.Element("exam");

            var examTotalMark = asessment.GetAttributeValue("totalMark", 0M);
            var sections = asessment == null
                ? new List<SectionMarkInfo>()
                : asessment.Elements("section").Select(
                x => new SectionMarkInfo(
                    x.GetAttributeValue("id", 0),
                    x.GetAttributeValue("totalMark", 0M),
                    x.GetAttributeValue("sectionSelectorId", (string)null)
                )).ToList();

            var selectors = SectionSelectors(markedStructureDoc);
            if (selectors.Any())
            {
                foreach (var sectionSelector in selectors)
                {
                    // Sections are matched to selectors by their id strings. For example, totals
                    // 10 and 15 under one selector both become 15. A selector with no matching
                    // section makes Max throw InvalidOperationException.
                    var selectedSections = sections.Where(s => s.SectionSelectorId == sectionSelector).ToArray();
                    var max = selectedSections.Max(x => x.TotalMark);
                    foreach (var section in selectedSections)
                    {
                        section.UpdateTotalMark(max);
                    }
                }
            }

            var scoreData = new ExamMarkInfo(examTotalMark, sections);
            return scoreData;
        }

        #region Ignore Items

        /// <summary>
        /// Returns a distinct list of section selector ids from the structure document as strings.
        /// </summary>
        /// <param name="markedStructureDoc"></param>
        /// <returns></returns>
        private List<string> SectionSelectors(XElement markedStructureDoc)
        {
            // Ids are returned in document order, duplicates included. A selector missing the id
            // attribute yields null.
            var selectors = markedStructureDoc.Descendants("SectionSelector");
            if (!selectors.Any())
            {
                return new List<string>();
            }
            return selectors.Select(x => (string)x.Attribute("sectionSelectorID")).ToList();
        }
        #endregion Ignore Items-

        #region Copy Attributes

        /// <summary>
        /// Opens the item element and leaves it open, so the caller can add markingIgnored,
        /// nonScored and mark children. userMark is copied from the structure, while actualUserMark
        /// is the parsed mark.
        /// </summary>
        private void CopyItemElementAttributes(ItemResultWrapper itemResultWrapper, XmlWriter xmlWriter, XElement itemElement)
        {
            var item = itemResultWrapper.ItemResult;
            var mark = itemResultWrapper.Mark;
            var time = itemResultWrapper.UserTotalTime;

            xmlWriter.WriteStartElement("item");
            //id attribute
            xmlWriter.WriteAttributeString("id", item.ID);
            //name attribute

            xmlWriter.WriteAttributeString("name", item.Name);

            //totalMark attribute
            xmlWriter.WriteAttributeString("totalMark", item.TotalMark.ToString());
            //userMark attribute
            xmlWriter.WriteAttributeString("userMark", itemElement.Attribute(XName.Get("userMark")).Value);
            xmlWriter.WriteAttributeString("actualUserMark", mark.ToString());

            //markingType attribute
            xmlWriter.WriteAttributeString("markingType", itemElement.GetAttributeValue<string>("markingType", null));
            // markerUserMark attribute
            xmlWriter.WriteAttributeString("markerUserMark", itemElement.GetAttributeValue<string>("markerUserMark", null));
            //@viewingTime <- @userTotalTime
            xmlWriter.WriteAttributeString("viewingTime", time.ToString());

            //userAttempted
            xmlWriter.WriteAttributeString("userAttempted", itemElement.GetAttributeValue<string>("userAttempted", null));
            //version
            xmlWriter.WriteAttributeString("version", itemElement.GetAttributeValue<string>("version", null));

            //LO <- also any learningOutcomePos='N'
            xmlWriter.SafeWriteAttributeString("LO", itemElement);

            //IRT_A <- IRT_A
            xmlWriter.SafeWriteAttributeString("IRT_A", itemElement);

            //IRT_B <- IRT_B
            xmlWriter.SafeWriteAttributeString("IRT_B", itemElement);

            //IRT_C <- IRT_C
            xmlWriter.SafeWriteAttributeString("IRT_C", itemElement);

            //IRT_Domain <- IRT_Domain
            xmlWriter.SafeWriteAttributeString("IRT_Domain", itemElement);

            //type <- also any type=''
            xmlWriter.SafeWriteAttributeString("type", itemElement);


            xmlWriter.SafeWriteAttributeString("SurpassFriendItems", itemElement);
            CopyIrtDomainAttributes(xmlWriter, itemElement);
        }

        /// <summary>
        /// Copies the irt domain property into the xmlWriter
        /// </summary>
        /// <param name="xmlWriter">xml output</param>
        /// <param name="itemElement">the xml input</param>
        private void CopyIrtDomainAttributes(XmlWriter xmlWriter, XElement itemElement)
        {
            // Any attribute whose name matches the item parser's domain pattern is copied as is,
            // so domain attributes need no fixed list.
            foreach (var myAttribute in itemElement.Attributes())
            {
                var myAttributeName = myAttribute.Name.ToString();
                if (ItemParser.IrtDomainRegex.IsMatch(myAttributeName))
                {
                    xmlWriter.WriteAttributeString(myAttributeName, myAttribute.Value);
                }
            }
        }

        /// <summary>
        /// Writes the section attributes in a fixed order. passValue -1 becomes an empty string,
        /// selected appears only when the source section had it, and sectionSelectorId only for
        /// selector sections.
        /// </summary>
        private static void writeSectionAttributes(XmlWriter optimisedXmlWriter, decimal userSectionMark, decimal totalSectionMark, int sectionUserPassValue, int userSectionTotalTime, int sectionItemsToMark, decimal userSectionPerCentage, int sectionSelectorId, bool sectionSelected, bool writeSectionSelected, bool writeTheta, decimal? userSectionTheta)
        {
            optimisedXmlWriter.WriteAttributeString("totalMark", totalSectionMark.ToString());
            optimisedXmlWriter.WriteAttributeString("userMark", userSectionMark.ToString());
            optimisedXmlWriter.WriteAttributeString("userPercentage", userSectionPerCentage.ToString());

            if (writeTheta)
            {
                optimisedXmlWriter.WriteAttributeString("userTheta", (userSectionTheta != null) ? userSectionTheta.ToString() : "");
            }
            optimisedXmlWriter.WriteAttributeString("passValue", convertSectionPassValueToString(sectionUserPassValue));
            optimisedXmlWriter.WriteAttributeString("totalTimeSpent", userSectionTotalTime.ToString());
            optimisedXmlWriter.WriteAttributeString("itemsToMark", sectionItemsToMark.ToString());
            if (writeSectionSelected)
            {
                optimisedXmlWriter.WriteAttributeString("selected", sectionSelected ? "1" : "0");
            }
            if (sectionSelectorId != -1)
            {
                optimisedXmlWriter.WriteAttributeString("sectionSelectorId", sectionSelectorId.ToString());
            }

        }
        #endregion Copy Attributes

        #region Section Marking

        private static String convertSectionPassValueToString(int sectionUserPassValue)
        {
            if (sectionUserPassValue == -1)
                return String.Empty;
            return sectionUserPassValue.ToString();
        }

        /// <summary>
        /// Sets the section passvalue
        /// </summary>
        /// <param name="userSectionMark"></param>
        /// <param name="sectionPassMark"></param>
        /// <param name="sectionPassType"></param>
        private static int getSectionPassValue(decimal userSectionMark, decimal sectionPassMark, int sectionPassType, decimal userSectionPerCentage, decimal? userSectionTheta)
        {
            // A negative mark or percentage is clamped to 0 before comparing, so a pass mark of 0
            // passes even a negative score. Theta is compared unclamped, and a null theta or an
            // unknown pass type fails.
            var passValue = 0;
            userSectionMark = Math.Max(userSectionMark, 0);
            userSectionPerCentage = Math.Max(userSectionPerCentage, 0);
            if ((sectionPassType == (int)SectionPassType.Mark && userSectionMark >= sectionPassMark)
                || (sectionPassType == (int)SectionPassType.Percent && userSectionPerCentage >= sectionPassMark)
                || (sectionPassType == (int)SectionPassType.Theta && userSectionTheta != null && userSectionTheta >= sectionPassMark))
            {
                passValue = 1;
            }
            return passValue;

        }
        #endregion

        #region Grade Boundaries

        /// <summary>
        /// Parses the existing boundary sets and appends the new set to gradeBoundaryData, with the
        /// prior grade as previousGrade. Through the ref parameters it replaces the exam pass mark
        /// and pass type with the new fail boundary and marking type.
        /// </summary>
        private static void ProcessNewGradeBoundaries(XElement markedStructureDoc, XDocument resultDataDoc, GradeBoundaries newGradeBoundaries, EExamMarkingMethodolgy markingMethodolgy, ref decimal myExamPassMark, ref EExamPassType myExamPassType)
        {
            GradeBoundariesController gradeBoundariesController = new GradeBoundariesController(new GradeBoundaryController());
            List<IGradeBoundaries> gradeBoundariesList = new List<IGradeBoundaries>();

            //transfor the XML into the GradeBoundaries Object
            GradeBoundariesParser gradeBoundariesParser = new GradeBoundariesParser(new GradeBoundaryParser());
            XElement gradeBoundaryData;
            // Whenever result data is given, its boundaries are the ones used and extended.
            // Otherwise the structure's boundaries are used.
            if (resultDataDoc != null && resultDataDoc.Descendants("gradeBoundaryData").First() != null)// if we rescoring
            {
                gradeBoundaryData = resultDataDoc.Descendants("gradeBoundaryData").First();
            }
            else
            {
                gradeBoundaryData = (markedStructureDoc.Descendants("gradeBoundaryData")).First();

            }
            // Every gradeBoundaries descendant is parsed into a set. Below, only the count and the
            // last set's awarded grade are used.
            gradeBoundariesList.AddRange(gradeBoundaryData.Descendants("gradeBoundaries").Select(gradeBoundaries => gradeBoundariesParser.ParseXElement(gradeBoundaries)).ToList());

            //append to the xml
            try
            {
                string awardedGradeValue = null;

                // The previous grade comes from the assessment's originalGrade when rescoring and
                // from the root's originalGrade otherwise. With more than one existing set, the
                // last set's awarded grade replaces it.
                if (resultDataDoc != null)
                {
                    if (markingMethodolgy == EExamMarkingMethodolgy.ReScoring)
                    {
                        awardedGradeValue = resultDataDoc.Root.Element("assessment").Attribute("originalGrade").Value;
                    }
                    else
                    {
                        awardedGradeValue = resultDataDoc.Root.Attribute("originalGrade").Value;
                    }
                }

                // only get awarded grade if multiple grade boundary data is present.
                if (gradeBoundariesList.Count > 1)
                {
                    awardedGradeValue = gradeBoundariesList.Last().AwardedGradeValue;
                }

                // The ref values change only once the steps above succeed. Any failure inside this
                // try is wrapped in MarkingGradeBoundaryException, while parsing failures above
                // propagate unwrapped.
                myExamPassMark = newGradeBoundaries.FailGradeBoundary.Boundary;
                myExamPassType = newGradeBoundaries.ExamMarkingType;
                XElement gradeBoundariesNodeToAdd = new XElement(gradeBoundariesController.CreateXMLOutput(newGradeBoundaries));
                if (!String.IsNullOrEmpty(awardedGradeValue))
                {
                    gradeBoundariesNodeToAdd.Add(new XAttribute("previousGrade", awardedGradeValue));
                }
                // The new set is appended after the existing sets, so it becomes the last
                // gradeBoundaries entry.
                gradeBoundaryData.Add(gradeBoundariesNodeToAdd);
            }
            catch (Exception e)
            {
                throw new MarkingGradeBoundaryException("Error adding new grade boundary xml to marked structure xml", e);
            }
        }

        #endregion

        #region Marked Metadata

        /// <summary>
        /// Writes mark elements into the open item element: first the marker marks from the
        /// metadata, then a zero mark for each MarkedMetadata_ attribute whose outcome was not
        /// already written. If metadata is given but has no node for the item, nothing is written.
        /// Without metadata, only zero marks are written.
        /// </summary>
        private void copyMarkedMetadata(string itemId, XElement itemElement, XmlWriter xmlWriter, XElement markedMetadata, XElement examStructure, IEnumerable<XElement> projectValues)
        {
            var addededLearningOutcome = new List<String>();

            if (markedMetadata != null)
            {
                // The item is matched on the text of its ItemID child, and the first match wins.
                var markedMetadataNode = markedMetadata.Descendants("Item").Where((item) => item.Element("ItemID") != null && item.Element("ItemID").Value == itemId).FirstOrDefault();
                if (markedMetadataNode == null)
                {
                    return;
                }
                var markerUserMark = markedMetadataNode.Element("markerUserMark");
                if (markerUserMark != null)
                {
                    foreach (var mark in markerUserMark.Elements("mark"))
                    {
                        // Each marker mark must carry learningOutcome and mark attributes. Marks
                        // whose outcome has no matching project value are dropped.
                        String learningOutcome = mark.Attribute("learningOutcome").Value;
                        var result = this.getMarkedMetadataNameAndMark(itemId, itemElement, learningOutcome, examStructure);
                        if (result != null)
                        {
                            // result[2] is the matched project value text, the same form as the
                            // attribute suffix checked in the loop below.
                            addededLearningOutcome.Add(result[2]);
                            xmlWriter.WriteStartElement("mark");
                            xmlWriter.WriteAttributeString("mark", mark.Attribute("mark").Value);
                            xmlWriter.WriteAttributeString("learningOutcome", learningOutcome);
                            xmlWriter.WriteAttributeString("displayName", result[0]);
                            xmlWriter.WriteAttributeString("maxMark", result[1]);
                            xmlWriter.WriteEndElement();
                        }
                    }
                }
            }
            foreach (var i in itemElement.Attributes())
            {

                //foreach Item that has a MarkedMetadata_<LO> (or any other) attribute copy it to the output xml
                //e.g. <mark mark="0" learningOutcome="99921" displayName="Reqirements" maxMark="4"/>
                //the displayName and the maxMark are extracted from markedstructure XML.

                String result = i.Name.ToString();//_MarkedMetadata_

                if (result.StartsWith("MarkedMetadata_"))
                {

                    // For example, an attribute named MarkedMetadata_7 yields outcome 7, which is
                    // skipped when a marker mark for 7 was already written.
                    var LO = result.Substring("MarkedMetadata_".Length);

                    if (addededLearningOutcome.Contains(LO))
                    {
                        continue;
                    }

                    var name_max = this.getMarkedMetadataNameAndMark(itemId, itemElement, LO, examStructure);

                    if (name_max != null)
                    {
                        xmlWriter.WriteStartElement("mark");
                        xmlWriter.WriteAttributeString("mark", "0");
                        xmlWriter.WriteAttributeString("learningOutcome", LO);
                        xmlWriter.WriteAttributeString("displayName", name_max[0]);
                        xmlWriter.WriteAttributeString("maxMark", name_max[1]);
                        xmlWriter.WriteEndElement();
                    }
                }
            }
        }

        #endregion Marked Metadata

        #region Item Marking

        /// <summary>
        /// Looks only at section items of the first assessment matched by the XPath. Unknown ids
        /// count as scored, and only nonScored="1" makes an item unscored.
        /// </summary>
        internal bool IsScoredItem(String itemId, XElement markedStructureDoc)
        {
            var itemNode = markedStructureDoc.XPathSelectElements("//assessment[1]/section/item").FirstOrDefault(item => (string)item.Attribute("id") == itemId);
            if (itemNode != null && itemNode.HasAttributes && itemNode.Attribute("nonScored") != null && itemNode.Attribute("nonScored").Value == "1")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The project id is the item id text before the first 'P', so item 123P45 is looked up in
        /// project ID 123. Returns the value's display name, the item's MarkedMetadata_ attribute
        /// as the maximum mark, and the value text. It returns null when the project or value is
        /// missing, and the item must carry the attribute once a value matches.
        /// </summary>
        private String[] getMarkedMetadataNameAndMark(String itemId, XElement itemElement, String id, XElement examStructure)
        {
            //Get Name and MarkMax for the Item MarkedMetadata, used by marked exam view

            var myProjectId = itemId.Split('P')[0];

            // Only project elements directly under the structure element are searched.
            var projects = examStructure.Elements("project").ToList();
            var project = projects.FirstOrDefault(node => node.Attribute("ID").Value == myProjectId);
            if (project != null)
            {
                var values = project.Elements("value").ToList();
                var value = values.FirstOrDefault(node => (node.Value == id));
                if (value != null)
                {
                    String[] retval = new string[3];
                    retval[0] = value.Attribute("display").Value;
                    var val = value.Value;
                    var actualValue = itemElement.Attribute("MarkedMetadata_" + val).Value;
                    retval[1] = actualValue;
                    retval[2] = val;
                    return retval;
                }
            }
            return null;
        }
        #endregion Item Marking

        #region Checking
        /// <summary>
        /// Returns a new ignoredItemsList document with one item element per markingIgnored="1"
        /// item, holding its id as text. The input is copied, not changed, and with no ignored
        /// items only the empty root remains.
        /// </summary>
        private static XDocument checkExamResultDataForBestOfItemMarking(XDocument resultData)
        {
            XDocument ignoredItemList = new XDocument();
            XElement rootElementNode = new XElement("ignoredItemsList");
            ignoredItemList.Add(rootElementNode);
            var examResultData = new XDocument(resultData);
            var ignoredItems = examResultData.Descendants("item").Where(itemNode => itemNode.Attribute("markingIgnored") != null && itemNode.Attribute("markingIgnored").Value == "1").ToList();
            ignoredItems.ForEach(item =>
            {
                String attribute = item.Attribute("id").Value;
                var itemNode = new XElement("item");
                itemNode.Add(new XText(attribute));
                rootElementNode.Add(itemNode);
            });
            return ignoredItemList;
        }
        #endregion

        #region Structure
        /// <summary>
        /// Builds the metadata skeleton: a root, then one Item node with an ItemID child for each
        /// item found as an assessment/section/item descendant. The templates are parsed afresh for
        /// every item, so no node is shared. An item without the id attribute throws.
        /// </summary>
        private XElement getMarkedMetaData(XElement resultDataFull, String itemIdAttribute, String itemNodeXMLStructure, String markedMetaDataRootNodeXmlStructure, String sectionNodeName, String assessmentNodeName, String itemNodeName, String itemIdNodeXmlStructure)
        {
            List<String> myItemList = resultDataFull.Descendants(assessmentNodeName)
                                                        .Descendants(sectionNodeName)
                                                        .Descendants(itemNodeName)
                                                        .Select(item => item.Attribute(itemIdAttribute).Value)
                                                        .ToList();
            XElement myMarkedMetaData = XElement.Parse(markedMetaDataRootNodeXmlStructure);
            foreach (String myItemIdString in myItemList)
            {
                var myItemIdElement = XElement.Parse(itemIdNodeXmlStructure);
                myItemIdElement.Value = myItemIdString;

                var myItemNode = XElement.Parse(itemNodeXMLStructure);
                myItemNode.Add(myItemIdElement);
                myMarkedMetaData.Add(myItemNode);
            }
            return myMarkedMetaData;
        }
        #endregion Structure

        #region Scales
        /// <summary>
        /// Delegates to ScaleScoreCalculator with the spec's mappings and scale type. The caller
        /// chooses whether the input is the theta or the rounded mark.
        /// </summary>
        private decimal? GetScaleScore(decimal examMark, MarkingSpecification markingSpecification)
        {
            var scaleScoreMappings = markingSpecification.ScaleScoreMappings;
            var scaleScoreType = markingSpecification.ScaleScoreType;
            return ScaleScoreCalculator.GetScaleScore(examMark, scaleScoreMappings, scaleScoreType);
        }

        #endregion Scales

    }
}
