/*
 * Marks a candidate's exam responses held in structure XML. Whole-exam marking is handed straight
 * to the injected exam marker. The section methods take a different path: they read a section's
 * items, decrypt each item's marking page through the local exam and mark the response with a
 * fresh page marker. They then scale the returned fraction by the item's total mark and write the
 * item back into the same document. MarkSection also stores correct-response details and a
 * percentage on the section's Result element. The two parallel methods write under a lock on the
 * document and finish with a section marker.
 */
using Surpass.BusinessLogic.Marking;
using Surpass.BusinessLogic.Marking.ExamMarking;
using Surpass.BusinessLogic.Marking.ExamMarking.Interfaces;
using Surpass.BusinessLogic.Marking.PageMarking;
using Surpass.BusinessLogic.Marking.PageMarking.Interfaces;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring;
using Surpass.BusinessLogic.Marking.SectionMarking;
using Surpass.BusinessLogic.Marking.SectionMarking.Interfaces;
using Surpass.Common.Model.Exams.Results.Interfaces;
using Surpass.Common.Utility.Xml;
using SecureClientCore.Local;
using SecureClientCore.Logging;
using SecureClientCore.Marking;
using SecureClientCore.Utility;
using SecureClientCore.Utility.Xml;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;


namespace SecureClientCore
{
    /// <summary>
    /// Page and section markers always come from the fixed providers set in the constructor; only
    /// the exam marker can be supplied from outside.
    /// </summary>
    public class ExamMarkerController : IExamMarkerController
    {
        /// <summary>
        /// Used only by MarkExam; the section methods never touch it.
        /// </summary>
        readonly IExamMarker Marker;
        /// <summary>
        /// Invoked once per marked item, so every call, including those on parallel iterations,
        /// gets its own PageMarker instance.
        /// </summary>
        readonly Func<IPageMarker> PageMarkerProvider;
        readonly Func<ISectionMarker> SectionMarkerProvider;
        /// <summary>
        /// Public and static, so replacing it changes the parallelism limit for every controller
        /// instance.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        public ExamMarkerController() : this(ExamMarkerFactory.GetDefaultExamMarker()) { }

        public ExamMarkerController(IExamMarker marker)
        {
            PageMarkerProvider = () => new PageMarker();
            SectionMarkerProvider = () => new SectionMarker();
            Marker = marker;
        }

        public IExamResult MarkExam(XElement markedStructureElement, XDocument resultDataDoc, XDocument markedMetadataDoc, MarkingSpecification markingSpecification)
        {
            return Marker.MarkExam(markedStructureElement, resultDataDoc, markedMetadataDoc, markingSpecification);
        }

        public XElement MarkSection(XDocument structureXml, int sectionId, ILocalExam localExam)
        {
            // Throws if no Result element has this SectionId, or if a Result element lacks the
            // SectionId attribute; the element is kept so PercentMark can be set on it after all
            // items are written.
            var resultNode = structureXml.Descendants("Result").First(r => (int)r.Attribute("SectionId") == sectionId);

            var stopwatch = new Stopwatch();
            stopwatch.Start();

            var items = XmlHelper.ReadItemsFromXml(structureXml, sectionId.ToString());

            foreach (var item in items)
            {
                // Fetched even for items with no response, because the correct-response details
                // below are read from the same page.
                var markedItem = localExam.GetDecryptedPageXML(item.Id, item.Version.ToString());

                if (item.HasResponse())
                {
                    // Items not marked "Y" keep whatever ActualUserMark was read from the XML.
                    if (item.UserCompleted == "Y")
                    {
                        item.UserData.SetAttributeValue("ItemId", item.Id);

                        var markingResult = GetMarkingResult(item.Id, item.Version.ToString(), item.UserData.ToString(), markedItem);

                        if (markingResult != null)
                        {
                            // UserMark arrives already rounded to 4 places, e.g. 0.6667 *
                            // TotalMark 3 = 2.0001, stored as 2.
                            var mark = Math.Round(markingResult.UserMark * item.TotalMark, 2);
                            item.ActualUserMark = mark;
                        }
                    }

                    // Joins the XML attribute of each Response that has attributes, e.g. two
                    // responses "A" and "C" become "A|C"; such a Response without an XML attribute
                    // throws.
                    item.Sel = string.Join("|", GetCandidateResponses(item));
                }
                var responseHelper = new ResponseHelper();
                var correctResponses = responseHelper.GetCorrectResponseAscChar(markedItem);
                if (correctResponses != null)
                {
                    // Dad and Cbm are only ever set together, and only when a drag-and-drop answer
                    // exists.
                    if (!string.IsNullOrEmpty(correctResponses.DragAndDropAns))
                    {
                        item.Dad = correctResponses.DragAndDropAns;
                        item.Cbm = correctResponses.IsCombinationMark;
                    }
                    if (!string.IsNullOrEmpty(correctResponses.TextAns))
                    {
                        item.Ans = correctResponses.TextAns;
                    }
                    if (!string.IsNullOrEmpty(correctResponses.IsCaseSensitive))
                    {
                        item.Cas = correctResponses.IsCaseSensitive;
                    }
                    if (!string.IsNullOrEmpty(correctResponses.AsCCharacters))
                    {
                        // A weighted answer string goes to Wei instead of AsC, never both.
                        if (correctResponses.IsWeighted)
                        {
                            item.Wei = correctResponses.AsCCharacters;
                        }
                        else
                        {
                            item.AsC = correctResponses.AsCCharacters;
                        }                       
                    }

                }
                // Each item is written back as soon as it is processed, so the document holds
                // every item's updated fields before the percentage step.
                XmlHelper.WriteItemsToXml(structureXml, sectionId.ToString(), item);
            }

            //set section percentage mark
            var sumMarks = items.Sum(a => a.ActualUserMark);
            var totalMark = items.Sum(a => a.TotalMark);
            var percentage = (totalMark <= 0) ? 0 : (sumMarks / totalMark) * 100;

            resultNode.SetAttributeValue("PercentMark", (int)percentage);

            // Runs over the whole document, not just this section: every Item whose CustomActionId
            // is missing or empty is removed after marking.
            structureXml.Descendants("Item").Where(i => string.IsNullOrEmpty((string)i.Attribute("CustomActionId"))).Remove();

            // Elapsed is read before Stop and after the removal, so it covers all marking work but
            // not the logging.
            var elapsedTime = stopwatch.Elapsed;
            stopwatch.Stop();

            string stopWatchData = $"MarkSection for Section Id - {sectionId} and time elapsed  - {elapsedTime}";
            Logger.GetInstance().LogDebugEventInCallingMethod(stopWatchData, AntiCheatCoreConstants.ANTI_CHEAT_CATEGORY, AntiCheatCoreConstants.ANTI_CHEAT_SOURCE);

            // Finds the same Result element as resultNode, now carrying PercentMark.
            return structureXml.Descendants("Result").FirstOrDefault(r => (int)r.Attribute("SectionId") == sectionId);
        }


        public SectionMarkResult GetSectionPercentage(XDocument structureXml, string sectionId, ILocalExam localExam)
        {
     
            // Unlike MarkSection, items are marked without checking UserCompleted, and no
            // correct-response fields are stored.
            Parallel.ForEach(XmlHelper.ReadItemsFromXml(structureXml, sectionId), new ParallelOptions
            {
                MaxDegreeOfParallelism = ConstantsFactory.GetConstants().HTML_MARKING_MAX_DEGREES_PARALLELIZATION_DEFAULT
            }, item =>
            {

                if (item.HasResponse())
                {
                    item.UserData.SetAttributeValue("ItemId", item.Id);
                    var markedItem = localExam.GetDecryptedPageXML(item.Id, item.Version.ToString());
                    var markingResult = GetMarkingResult(item.Id, item.Version.ToString(), item.UserData.ToString(), markedItem);
                    if (markingResult != null)
                    {
                        var mark = Math.Round(markingResult.UserMark * item.TotalMark, 2);
                        item.ActualUserMark = mark;
                    }
                }
                // Serialises writes from the parallel iterations into the shared XDocument, which
                // is not safe for concurrent modification.
                lock (structureXml)
                {
                    XmlHelper.WriteItemsToXml(structureXml, sectionId, item);
                }
            });
                  
            // Runs only after Parallel.ForEach returns, so the section marker sees every item's
            // mark in the document.
            return new SectionMarker().MarkSection(structureXml.Root, Convert.ToInt32(sectionId));

        }

        /// <summary>
        /// Performs the same per-item marking as GetSectionPercentage; the only difference is that
        /// the section marker comes from SectionMarkerProvider.
        /// </summary>
        public SectionMarkResult GetSectionOutcome(XDocument structureXml, string sectionId, ILocalExam localExam)
        {

            Parallel.ForEach(XmlHelper.ReadItemsFromXml(structureXml, sectionId), new ParallelOptions
            {
                MaxDegreeOfParallelism = ConstantsFactory.GetConstants().HTML_MARKING_MAX_DEGREES_PARALLELIZATION_DEFAULT
            }, item =>
            {

                if (item.HasResponse())
                {
                    item.UserData.SetAttributeValue("ItemId", item.Id);
                    var markedItem = localExam.GetDecryptedPageXML(item.Id, item.Version.ToString());
                    var markingResult = GetMarkingResult(item.Id, item.Version.ToString(), item.UserData.ToString(), markedItem);
                    if (markingResult != null)
                    {
                        var mark = Math.Round(markingResult.UserMark * item.TotalMark, 2);
                        item.ActualUserMark = mark;
                    }
                }
                lock (structureXml)
                {
                    XmlHelper.WriteItemsToXml(structureXml, sectionId, item);
                }
            });

            return SectionMarkerProvider().MarkSection(structureXml.Root, Convert.ToInt32(sectionId)); 


        }

        /// <summary>
        /// Returns null when the page cannot be marked, which callers treat as leaving the item's
        /// mark unchanged; the mark is rounded to 4 places here and to 2 later.
        /// </summary>
        private CMarkingResult GetMarkingResult(string itemId, string itemVersion, string responseDoc, string itemMarkingDoc)
        {
            CMarkingResult result = null;
            var markedPage = GetMarkedPage(responseDoc, itemMarkingDoc);
            if (markedPage != null)
            {
                result = new CMarkingResult()
                {
                    ItemId = itemId,
                    ItemVersion = Convert.ToInt32(itemVersion),
                    UserAttempted = markedPage.Attempted,
                    UserMark = Math.Round(markedPage.Mark, 4),
                    MarkerEntry = string.Empty
                };
            }
            return result;
        }

        /// <summary>
        /// Returns null without parsing when there is no marking page; malformed XML in either
        /// string throws from XDocument.Parse.
        /// </summary>
        private IMarkedPage GetMarkedPage(string responseDoc, string itemMarkingDoc)
        {
            var pagemarker = PageMarkerProvider();
            if (string.IsNullOrEmpty(itemMarkingDoc))
            {
                //no correct response recorded for this item so cannot mark
                return null;
            }

            var itemMarkingXml = XDocument.Parse(itemMarkingDoc).Root;
            var responseXml = XDocument.Parse(responseDoc).Root;
            return pagemarker.MarkPage(itemMarkingXml, responseXml, true, null);
        }

        private List<string> GetCandidateResponses(Model.Item item)
        {
            // Only Response elements carrying attributes are taken; order follows document order.
            return item.UserData.Descendants("Response").Where(r => r.HasAttributes).Select(e => e.Attribute("XML").Value).ToList();
        }
    }
}
