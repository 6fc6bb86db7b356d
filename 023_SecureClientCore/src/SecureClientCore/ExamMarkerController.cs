using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using SecureClientCore.Local;
using SecureClientCore.Logging;
using SecureClientCore.Marking;
using SecureClientCore.Model;
using SecureClientCore.Utility;
using Surpass.BusinessLogic.Marking.ExamMarking;
using Surpass.BusinessLogic.Marking.ExamMarking.Interfaces;
using Surpass.BusinessLogic.Marking.PageMarking;
using Surpass.BusinessLogic.Marking.PageMarking.Interfaces;
using Surpass.BusinessLogic.Marking.SectionMarking;
using Surpass.BusinessLogic.Marking.SectionMarking.Interfaces;
using System.Threading.Tasks;

namespace SecureClientCore
{
    public class ExamMarkerController : IExamMarkerController
    {
        /// <summary>
        /// This field is static and settable, so replacing it changes the constants used by every
        /// controller instance.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        private readonly IExamMarker Marker;
        private readonly Func<IPageMarker> PageMarkerProvider;
        private readonly Func<ISectionMarker> SectionMarkerProvider;

        public ExamMarkerController()
            : this(ExamMarkerFactory.GetDefaultExamMarker())
        {
        }

        public ExamMarkerController(IExamMarker marker)
        {
            // Each call to a provider creates a new marker, so no marker instance is shared
            // between calls.
            PageMarkerProvider = () => new PageMarker();
            SectionMarkerProvider = () => new SectionMarker();

            Marker = marker;
        }

        /// <summary>
        /// Assigns a mark to every pagebreak in the passed markedPages document and returns a marked exam
        /// </summary>
        /// <param name="markedStructureElement">The XElement containing the classification / answer key info from the 'Structure.xml' file (which also normally contains responses)</param>
        /// <param name="resultDataDoc">The XDocument containing the user entered responses from an instance of 'ResultData.xml'</param>
        /// <param name="markedMetadataDoc">The XML containing the marker metadata from the 'MarkedMetadata.xml' which container sectional and global goals that the candidate must meet.
        /// If this document is empty, this section is marked but no sectional outcomes will be calculated.</param>
        /// <param name="markingSpecification">The marking specification passed on to the exam marker</param>
        /// <returns>Returns a completed ExamResult object containing the marked exam</returns>
        public Surpass.Common.Model.Exams.Results.Interfaces.IExamResult MarkExam(XElement markedStructureElement, XDocument resultDataDoc, XDocument markedMetadataDoc, MarkingSpecification markingSpecification)
        {
            return Marker.MarkExam(markedStructureElement, resultDataDoc, markedMetadataDoc, markingSpecification);
        }

        /// <summary>
        /// Marks the section provided. The passed XML document will be modified so that every item in the section contains the user's mark for this item. In addition, this method
        /// also adds an attribute to the section element containing the user's section mark.
        /// </summary>
        /// <param name="structureXml">The XML document containing all the exam information including user responses, identification, marker specification, etc</param>
        /// <param name="sectionId">The ID of the section to mark</param>
        /// <param name="localExam">The local exam object which gives access to cached pages and items</param>
        /// <returns>The marked section element</returns>
        public XElement MarkSection(XDocument structureXml, int sectionId, Local.ILocalExam localExam)
        {
            Stopwatch stp = new Stopwatch();
            stp.Start();
            // This throws if no Section has a matching ID, or if a Section has no ID attribute.
            XElement section = structureXml.Descendants("Section").First(a => (int)a.Attribute("ID") == sectionId);
            var items = XmlHelper.ReadItemsFromXml(structureXml, sectionId.ToString());
            foreach (Item item in items)
            {
                // The page XML is fetched for every item, even ones without a response, because
                // the correct-response fields below are filled in from it.
                var xml = localExam.GetDecryptedPageXML(item.Id, item.Version.ToString());
                if (item.HasResponse())
                {
                    // Items the user already completed are not marked again, so they keep the
                    // ActualUserMark read from the XML. Their Sel list below is still rebuilt.
                    if (item.UserCompleted != "Yes")
                    {
                        item.UserData.SetAttributeValue("ItemID", item.Id);
                        var markResult = Mark(item.Id, item.Version.ToString(), item.UserData.ToString(), xml);
                        if (markResult != null)
                        {
                            // UserMark scales the item's total mark, and the product is kept to 9
                            // decimal places. For example, a UserMark of 0.75 on an item worth 4
                            // gives an ActualUserMark of 3.
                            var result = Math.Round(markResult.UserMark * item.TotalMark, 9);
                            item.ActualUserMark = result;
                        }
                    }
                    // Sel is the comma-joined Index values of selected statements, for example
                    // "1,3". A statement needs both Group and Index, and its value must be exactly
                    // "true".
                    item.Sel = string.Join(",", GetSelDescendants(item));
                }

                var responseHelper = new ResponseHelper();
                var itemResponse = responseHelper.GetItemCorrectResponses(xml);
                if (itemResponse != null)
                {
                    // Dad and Cbm are set together, and only when a drag-and-drop answer is
                    // present.
                    if (!string.IsNullOrEmpty(itemResponse.DragAndDropAns))
                    {
                        item.Dad = itemResponse.DragAndDropAns;
                        item.Cbm = itemResponse.IsCombinationMark;
                    }

                    if (!string.IsNullOrEmpty(itemResponse.TextAns))
                        item.Ans = itemResponse.TextAns;

                    if (!string.IsNullOrEmpty(itemResponse.IsCaseSensitive))
                        item.Cas = itemResponse.IsCaseSensitive;

                    // A weighted item stores these characters in Wei, and any other item stores
                    // them in AsC.
                    if (!string.IsNullOrEmpty(itemResponse.AsCCharacters))
                        if (itemResponse.IsWeighted)
                            item.Wei = itemResponse.AsCCharacters;
                        else
                            item.AsC = itemResponse.AsCCharacters;
                }

                // Each item is written back as soon as it is processed, so the document is updated
                // item by item.
                XmlHelper.WriteItemsToXml(structureXml, sectionId.ToString(), item);
            }

            var mark = items.Sum(a => a.ActualUserMark);
            
            var totalMarks = items.Sum(a => a.TotalMark);
            decimal? percentage;
            // A section whose items total zero or less gets 0% instead of dividing by zero.
            if (totalMarks <= 0)
                percentage = 0;
            else percentage = mark / (decimal?)totalMarks * 100;

            // The cast to int truncates the decimal. For example, 2 of 3 marks gives 66.666…,
            // which is stored as 66.
            section.SetAttributeValue("Mark", (int)percentage.Value);
            // Once marks are written back, ExamItem elements that carry a Response are stripped
            // from the document. This must run after the sums above, which use the items list
            // already read in memory.
            structureXml.Descendants("ExamItem").Where(rs => rs.Element("Response") != null).ToList().Remove();
            var elapsed = stp.Elapsed;
            stp.Stop();
            var id = string.Format("Marked Exam Section {0} in {1}", sectionId, elapsed);
            Logger.GetInstance().LogDebugEventInCallingMethod(id, "SecureClientCore.Exams.ItemMarker", "MarkSection");
            return structureXml.Descendants("Section").FirstOrDefault(a => (int)a.Attribute("ID") == sectionId);
        }



        /// <summary>
        /// Retrieves the percentage of questions which the user answered correctly for the given section
        /// </summary>
        public SectionMarkResult GetSectionPercentage(XDocument structureXml, string sectionId, Local.ILocalExam localExam)
        {
            // Items are marked concurrently, up to the configured degree of parallelism.
            // Parallel.ForEach returns only after every item has been written back, so the section
            // marker below sees every mark.
            Parallel.ForEach(XmlHelper.ReadItemsFromXml(structureXml, sectionId),
                     new ParallelOptions { MaxDegreeOfParallelism = ConstantsFactory.GetConstants().HTML_MARKING_MAX_DEGREES_PARALLELIZATION_DEFAULT },
                     item =>
                     {
                         if (item.HasResponse())
                         {
                             //The item has a response element. If there is no UserData element then the user hasn't attempted this item.
                             //In this case, we don't have to do anything because the user has no data. This item will always be marked as false
                             //Otherwise, the user has attempted the item and the xml for the ExamItem should contain all the data that we need
                             //to mark. We'll add an attribute to the Response element which will have our marked result
                             item.UserData.SetAttributeValue("ItemID", item.Id);
                             CMarkingResult markResult = Mark(item.Id, item.Version.ToString(), item.UserData.ToString(), localExam.GetDecryptedPageXML(item.Id, item.Version.ToString()));
                             if (markResult != null)
                             {
                                 var result = Math.Round(markResult.UserMark * item.TotalMark, 9);
                                 item.ActualUserMark = result;
                             }
                             XmlHelper.WriteItemsToXml(structureXml, sectionId, item);
                         }
                     });

            // The section result is computed from the updated document root, not from the items
            // list.
            return new SectionMarker().MarkSection(structureXml.Root, Convert.ToInt32(sectionId));
        }

        /// <summary>
        /// This marks items the same way as GetSectionPercentage, but the section result comes from
        /// the section marker provider.
        /// </summary>
        public SectionMarkResult GetSectionOutcome(XDocument structureXml, string sectionId, Local.ILocalExam localExam)
        {
            Parallel.ForEach(XmlHelper.ReadItemsFromXml(structureXml, sectionId),
                     new ParallelOptions { MaxDegreeOfParallelism = ConstantsFactory.GetConstants().HTML_MARKING_MAX_DEGREES_PARALLELIZATION_DEFAULT },
                     item =>
                     {
                         if (item.HasResponse())
                         {
                             //The item has a response element. If there is no UserData element then the user hasn't attempted this item.
                             //In this case, we don't have to do anything because the user has no data. This item will always be marked as false
                             //Otherwise, the user has attempted the item and the xml for the ExamItem should contain all the data that we need
                             //to mark. We'll add an attribute to the Response element which will have our marked result
                             item.UserData.SetAttributeValue("ItemID", item.Id);
                             CMarkingResult markResult = Mark(item.Id, item.Version.ToString(), item.UserData.ToString(), localExam.GetDecryptedPageXML(item.Id, item.Version.ToString()));

                             if (markResult != null)
                             {
                                 var result = Math.Round(markResult.UserMark * item.TotalMark, 9);
                                 item.ActualUserMark = result;
                             }
                             XmlHelper.WriteItemsToXml(structureXml, sectionId, item);
                         }
                     });


            return SectionMarkerProvider().MarkSection(structureXml.Root, Convert.ToInt32(sectionId));
        }

        /// <summary>
        /// Marks an item given the expected user responses and the original item information
        /// </summary>
        CMarkingResult Mark(string itemId, string version, string responseXml, string xml)
        {
            CMarkingResult retVal = null;

            // A null page means there was no user response. Mark then returns null, and callers
            // leave ActualUserMark unchanged.
            IMarkedPage page = MarkPage(responseXml, xml);
            if (page != null)
                retVal = new CMarkingResult()
                {
                    ItemId = itemId,
                    ItemVersion = Convert.ToInt32(version),
                    UserAttempted = page.Attempted,
                    UserMark = Math.Round(page.Mark, 28),
                    MarkerEntry = string.Empty
                };

            return retVal;
        }

        /// <summary>
        /// Marks a page given the userResponse element and the correct response element
        /// </summary>
        /// <param name="userResponse">CientSideResponse</param>
        /// <param name="xml">The page XML holding the correct response</param>
        IMarkedPage MarkPage(string userResponse, string xml)
        {
            IPageMarker marker = PageMarkerProvider();
            if (string.IsNullOrEmpty(userResponse))
                return null;

            // Both strings must be well-formed XML, or Parse throws.
            var userXml = XDocument.Parse(userResponse).Root;
            XElement expectedXml = XDocument.Parse(xml).Root;
            return marker.MarkPage(expectedXml, userXml, false, null);
        }

        private List<string> GetSelDescendants(Model.Item item)
        {
            // The comparison is case-sensitive against "true", so a value of "True" is not
            // selected.
            return item.UserData.Descendants("StatementResponse").Where(a => a.HasAttributes) 
                        .Where(a => a.Attribute("Group") != null)
                        .Where(a => a.Attribute("Index") != null)
                        .Where(a => a.Value == bool.TrueString.ToLower())
                        .Select(a => a.Attribute("Index").Value).ToList();
        }

    }
}
