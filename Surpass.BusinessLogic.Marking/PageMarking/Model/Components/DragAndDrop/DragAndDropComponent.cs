/*
 * Reads a drag-and-drop question from its component XML into drag options and drop zones, each
 * zone holding the options that are correct for it. When the XML has a marking element, it also
 * reads per-zone, per-option marks and groups them into weighted zones. InjectCandidateResponse
 * fills Answer with the candidate's placements into zones, and DefaultDragOptions with entries
 * whose ids match drag options. Mark scores Answer by mark type and divides by a total. FillModel
 * and Serialise both read the injected state, and Serialise calls Mark itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal;
using Surpass.BusinessLogic.Marking.Results;
using Surpass.BusinessLogic.Marking.Results.Model;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.BusinessLogic.Marking.Utility.CalculateHelpers;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.DragAndDrop
{
    internal sealed class DragAndDropComponent : MarkableComponent
    {
        /// <summary>
        /// Values of the typ attribute that select drop zone and drag option items;
        /// DRAG_OPTION_TYPE is also written as the typ of the serialised component.
        /// </summary>
        private const int DROP_ZONE_TYPE = 17;
        private const int DRAG_OPTION_TYPE = 16;
        
        /// <summary>
        /// Keyed by zone ID; each zone's CorrectDragItems are the same instances held in
        /// DragOptions.
        /// </summary>
        private readonly Dictionary<string, DropZone> DropZones;
        /// <summary>
        /// Built only when a marking element exists, otherwise null; its option copies carry Mark
        /// values.
        /// </summary>
        private readonly Dictionary<string, DropZone> WeightedDropZones;
        /// <summary>
        /// Options that no zone lists as correct, passed unchanged to the result model.
        /// </summary>
        private readonly List<DragOption> UnassignedDragOptions;
        private readonly List<DragOption> DragOptions;
        /// <summary>
        /// Null until InjectCandidateResponse runs; Attempted and Mark depend on it.
        /// </summary>
        private List<DragAndDropMatch> Answer;
        /// <summary>
        /// Placements from candidate "z" elements whose id is a drag option id; Serialise writes
        /// them back under those options.
        /// </summary>
        private List<DragAndDropMatch> DefaultDragOptions;
        /// <summary>
        /// Null when the component XML has no marking element.
        /// </summary>
        private readonly List<ZoneOptionMark> ZoneOptionMarks;

        public DragAndDropComponent(XElement componentXml) : base(componentXml)
        {
            DragOptions = componentXml
                .XPathSelectElements($"I[@typ='{DRAG_OPTION_TYPE}']") 
                .Select(el => new DragOption
                {
                    Id = el.GetAttributeValue<string>("ID"),
                    Value = el.XPathSelectElement(".//FONT")?.Value,
                    MediaId = el.GetAttributeValue<int?>("mediaId"),
                    MediaName = el.GetAttributeValue<string>("mediaName")
                }).ToList();

            // ToDictionary throws if two drop zones share an ID.
            DropZones = componentXml
                .XPathSelectElements($"I[@typ='{DROP_ZONE_TYPE}']") 
                .Select(dropZoneElement =>
                {
                    var dropZoneId = dropZoneElement.GetAttributeValue<string>("ID");
                    var maxDragOptionsCount = dropZoneElement.GetAttributeValue<int>("maI");
                    var correctAnswers = dropZoneElement.GetAttributeValue<string>("coD");
                    var title = dropZoneElement.GetAttributeValue<string>("zoN");
                    // A list such as "3,5" splits into "3" and "5"; a missing attribute becomes a
                    // single empty string, which the next step treats as no correct options.
                    var answersStrings = correctAnswers == null ? new []{string.Empty} : correctAnswers.Trim().Split(',');

                    // Ids in the list that match no drag option are dropped, and the zone's
                    // options follow DragOptions order, not the list's order.
                    var dragOptions = string.IsNullOrEmpty(answersStrings[0]) ? new DragOption[0] : DragOptions
                        .Where(s => answersStrings.Contains(s.Id))
                        .ToArray();

                    return new DropZone(dropZoneId, dragOptions, title, maxDragOptionsCount);
                })
                .ToDictionary(d => d.Id);
            
            // Except compares DragOption instances; this works because zones hold the very objects
            // taken from DragOptions.
            UnassignedDragOptions = DragOptions.Except(DropZones.Values.SelectMany(s => s.CorrectDragItems)).ToList();

            // Without a marking element, ZoneOptionMarks and WeightedDropZones stay null.
            var markingElement = componentXml.Descendants("M").FirstOrDefault();
            
            if (markingElement == null)
            {
                return;
            }
            
            ZoneOptionMarks = markingElement.Descendants("CB").Select(c => new ZoneOptionMark(c)).ToList();

            // Each mark entry becomes a one-option zone whose option copies display data from the
            // matching drag option, leaving those fields null if none matches. Every mark's zone
            // id must name a parsed zone, or the indexer throws.
            var weightedDropZones = ZoneOptionMarks
                .Select(s =>
                {
                    var id = s.OptionId.ToString(CultureInfo.InvariantCulture);
                    var dragOption = DragOptions.SingleOrDefault(w => w.Id == id);
                    var weightedDragOption = new DragOption
                    {
                        Id = id,
                        Value = dragOption?.Value,
                        MediaId = dragOption?.MediaId,
                        MediaName = dragOption?.MediaName,
                        Mark = s.Mark
                    };

                    var dropZoneId = s.ZoneId.ToString(CultureInfo.InvariantCulture);
                    return new DropZone(dropZoneId, new[] { weightedDragOption }, DropZones[dropZoneId].Title, DropZones[dropZoneId].MaxDragOptionsCount);
                })
                .ToList();

            // Entries are merged per zone. Distinct keeps every copy, because each one is a new
            // instance.
            WeightedDropZones = weightedDropZones
                .GroupBy(s => s.Id)
                .Select(s => new DropZone(s.Key, s.SelectMany(o => o.CorrectDragItems).Distinct().ToArray(), s.First(f=> f.Id == s.Key).Title, s.First(f => f.Id == s.Key).MaxDragOptionsCount))
                .ToDictionary(d => d.Id);

            // The mark matrix needs equal row lengths. For example, marks for zone 1 with options
            // 3 and 4 and for zone 2 with option 3 only give lengths 2 and 1, and the constructor
            // throws.
            if (WeightedDropZones.Count > 0)
            {
                var optionsLength = WeightedDropZones.ElementAt(0).Value.CorrectDragItems.Length;
             
                if (WeightedDropZones.Any(x=>x.Value.CorrectDragItems.Length != optionsLength))
                {
                    throw new ArgumentException("Each weighted DragAndDrop item zone must have the same number of options");
                }
            }
        }

        /// <summary>
        /// True only after injection placed at least one item in a zone of this component.
        /// </summary>
        public override bool Attempted => Answer != null && Answer.Count > 0;
        
        /// <summary>
        /// Rescoring rules have no effect on this component.
        /// </summary>
        public override void ApplyRescoringRule(RescoringComponentRule rule) { }

        public override void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark)
        {
            var resultModel = new DragAndDropResultModel()
            {
                DropZones = new List<DragAndDropCorrectAnswerResultModel>()
            };

            SetBaseModelSettings(page.Id, mark, this, resultModel, totalMark, EItemType.Question);

            // Sorting is by invariant string order, so "10" comes before "2".
            var dropZonesIds = DropZones.Keys.ToArray();

            Array.Sort(dropZonesIds, StringComparer.InvariantCulture);

            // Weighted display depends on whether mark entries exist, not on MarkType, which Mark
            // uses instead.
            resultModel.WeightedMarking = ZoneOptionMarks?.Any() ?? false;

            foreach (var dropZoneId in dropZonesIds)
            {
                // With no injected answer, UserAnswer is null for every zone.
                var candidateAnswer = Answer?.Where(s => s.DropZoneId == dropZoneId);

                var dropZoneResult = new DragAndDropCorrectAnswerResultModel
                {
                    DropZone = resultModel.WeightedMarking ? WeightedDropZones[dropZoneId] : DropZones[dropZoneId],
                    UserAnswer = candidateAnswer?.Select(s =>
                    {
                        // Display fields come from the question's own option. Standard results get
                        // isCorrect, and weighted results get the option's mark, defaulting to 0
                        // when no entry matches.
                        var dragOption = DragOptions.FirstOrDefault(w => w.Id == s.DragOptionId);
                        var option = new DragOption
                        {
                            Id = s.DragOptionId,
                            Value = dragOption?.Value,
                            MediaId = dragOption?.MediaId,
                            MediaName = dragOption?.MediaName,
                            isCorrect = !resultModel.WeightedMarking
                                ? (bool?) DropZones[dropZoneId].CorrectDragItems.Any(c => c.Id == s.DragOptionId)
                                : null,
                            Mark = !resultModel.WeightedMarking
                                ? (int?) null
                                : ZoneOptionMarks
                                    .Where(w =>
                                        w.ZoneId.ToString(CultureInfo.InvariantCulture) == dropZoneId &&
                                        w.OptionId.ToString(CultureInfo.InvariantCulture) == s.DragOptionId)
                                    .Select(sel => sel.Mark)
                                    .FirstOrDefault()
                        };

                        return option;
                    }).OrderBy(o => o.Id).ToList()
                };

                resultModel.DropZones.Add(dropZoneResult);
            }

            // Converts the component's marking method into the form the drag-and-drop result model
            // expects.
            resultModel.Marking = MarkingMethodHelper.GetDragAndDropMarking(MarkingMethod);
            resultModel.UnassignedDragOptions = UnassignedDragOptions;
            
            model.DragAndDropResultModels.Add(resultModel);
        }

        public override void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            if (candidateXmlDoc == null)
            {
                return;
            }

            // Candidate zones whose id is not a zone of this component are ignored.
            var dropZoneIds = this.DropZones.Keys;

            var myZones = candidateXmlDoc.XPathSelectElements("z").Where(element =>
                dropZoneIds.Contains(element.GetAttributeValue<string>("id")));

            // Replaced on each call, so any earlier placements are discarded.
            this.Answer = new List<DragAndDropMatch>();

            foreach (var matches in myZones)
            {
                var zoneId = matches.GetAttributeValue<string>("id");

                // Each "i" child becomes one match carrying the zone id and the item's ID and x/y
                // position.
                matches.XPathSelectElements("i")
                    .Select(s => new DragAndDropItem(
                    s.GetAttributeValue<string>("ID"),
                    s.GetAttributeValue<int>("x"),
                    s.GetAttributeValue<int>("y"))).ToList()
                    .ForEach(attributes => Answer.Add(new DragAndDropMatch(
                        zoneId,
                        attributes.Id,
                        attributes.X,
                        attributes.Y)));
            }

            // The same "z" elements are matched again, this time against drag option ids. An id
            // equal to both a zone id and an option id lands in both lists.
            var defaultOptionsZones = candidateXmlDoc.XPathSelectElements("z").Where(element =>
                DragOptions.Select(s => s.Id).Contains(element.GetAttributeValue<string>("id")));

            DefaultDragOptions = new List<DragAndDropMatch>();

            foreach (var matches in defaultOptionsZones)
            {
                var dragElementId = matches.GetAttributeValue<string>("id");

                matches.XPathSelectElements("i")
                    .Select(s => new DragAndDropItem(
                        s.GetAttributeValue<string>("ID"),
                        s.GetAttributeValue<int>("x"),
                        s.GetAttributeValue<int>("y"))).ToList()
                    .ForEach(attributes => DefaultDragOptions.Add(new DragAndDropMatch(
                        dragElementId,
                        attributes.Id,
                        attributes.X,
                        attributes.Y)));
            }
        }

        public override decimal Mark()
        {
            // Unattempted or not-marked components score 0 before any lookup into the zone tables.
            if (!Attempted || MarkingMethod == EMarkingMethod.NotMarked)
            {
                return decimal.Zero;
            }

            var isWeightedMarking = MarkType == MarkTypeKey.Weighted;
            decimal userMark = default(decimal);
            // For standard and balanced types, the total is the number of correct options over all
            // zones. For example, zones with 2 and 1 correct options give 3.
            var totalMark = (decimal) (isWeightedMarking ? GetWeightedTotalMark() : DropZones.Aggregate(0, (total, next) => total + next.Value.CorrectDragItems.Length));

            // A mark type not listed here leaves userMark at 0.
            switch (MarkType)
            {
                case MarkTypeKey.Weighted:
                    foreach (var dragAndDropAnswers in this.Answer)
                    {
                        // First throws if a placed option has no weighted entry in that zone.
                        var item = WeightedDropZones[dragAndDropAnswers.DropZoneId].CorrectDragItems.First(x=>x.Id == dragAndDropAnswers.DragOptionId);
                        userMark += item.Mark ?? 0;
                    }
                    break;
                case MarkTypeKey.Standard:
                    // Placements are grouped per zone, so each zone scores the full set of option
                    // ids dropped into it.
                    foreach (var dragAndDropAnswers in GetGroupedByDropZoneIdAnswer())
                    {
                        userMark += DropZones[dragAndDropAnswers.Key].CountPointsForCorrectAnswers(GetDragOptionsIds(dragAndDropAnswers));
                    }
                    break;
                case MarkTypeKey.Balanced:
                    foreach (var dragAndDropAnswers in GetGroupedByDropZoneIdAnswer())
                    {
                        userMark += DropZones[dragAndDropAnswers.Key].GetCorrectAnswersCount(GetDragOptionsIds(dragAndDropAnswers));
                    }
                    break;
            }

            // For example, 2 out of 3 gives about 0.667. Under Absolute marking, non-weighted
            // types turn that into 0, and only 3 out of 3 keeps 1.
            var total =  totalMark == 0 ? decimal.Zero : userMark / totalMark;

            if (!isWeightedMarking && MarkingMethod == EMarkingMethod.Absolute)
                total = total == 1 ? 1 : 0;

            return total;
        }

        public override XElement Serialise()
        {
            // Mark is computed first; it returns 0 when unattempted without touching Answer, and
            // the loops below treat a missing DefaultDragOptions or Answer as empty.
            var markValue = this.Mark();
            
            // Attributes are written in a fixed order: id, ie, ua, um, typ, subtyp, wei.
            var returnValue = new XElement("c");
            returnValue.Add(new XAttribute("id", this.Id));
            returnValue.Add(new XAttribute("ie", 1));
            returnValue.Add(new XAttribute("ua", this.SerialiseBool(this.Attempted)));
            returnValue.Add(new XAttribute("um", markValue));
            returnValue.Add(new XAttribute("typ", DRAG_OPTION_TYPE));
            returnValue.Add(new XAttribute("subtyp", 0));
            returnValue.Add(new XAttribute("wei", this.Weight));

            // Option-keyed entries are written first, then the drop zones. Both use the same z/i
            // shape that InjectCandidateResponse reads.
            foreach (var option in DragOptions)
            {
                var z = new XElement("z");
                z.Add(new XAttribute("id", option.Id));

                foreach (var defOption in DefaultDragOptions ?? Enumerable.Empty<DragAndDropMatch>())
                {
                    if (defOption.DropZoneId == option.Id)
                        z.Add(defOption.AsComponentItem);
                }

                returnValue.Add(z);
            }

            var dropZonesIds = DropZones.Keys.ToArray();
            // Zones are written in the same invariant order as FillModel uses.
            Array.Sort(dropZonesIds, StringComparer.InvariantCulture);
            
            foreach (var dropZoneId in dropZonesIds)
            {
                var z = new XElement("z");
                z.Add(new XAttribute("id", dropZoneId));

                foreach (var ans in this.Answer ?? Enumerable.Empty<DragAndDropMatch>())
                {
                    if (ans.DropZoneId == dropZoneId)
                        z.Add(ans.AsComponentItem);
                }

                returnValue.Add(z);
            }

            return returnValue;
        }

        /// <summary>
        /// Builds a matrix with one row per weighted zone and one column per option, in dictionary
        /// order, with missing marks as 0. For example, 2 zones with 2 options each give a 2×2
        /// matrix for the calculator. It relies on the equal row lengths checked in the
        /// constructor.
        /// </summary>
        private int GetWeightedTotalMark()
        {
            if (WeightedDropZones.Count > 0)
            {
                var optionsLength = WeightedDropZones.ElementAt(0).Value.CorrectDragItems.Length;

                if (optionsLength > 0)
                {
                    var matrix = new int[WeightedDropZones.Count, optionsLength];
                    for (var i = 0; i < WeightedDropZones.Count; i++)
                    {
                        for (var j = 0; j < optionsLength; j++)
                        {
                            matrix[i, j] = WeightedDropZones.ElementAt(i).Value.CorrectDragItems[j].Mark ?? 0;
                        }
                    }
                    return DragAndDropWeightedTotalMarkCalculator.GetTotalMark(matrix);
                }
            }

            return 0;
        }
        
        private List<string> GetDragOptionsIds(IGrouping<string, DragAndDropMatch> dragAndDropAnswers)
        {
            return dragAndDropAnswers.Select(a => a.DragOptionId).ToList();
        }

        /// <summary>
        /// Answer must be non-null; Mark reaches this only after the Attempted check.
        /// </summary>
        private IEnumerable<IGrouping<string, DragAndDropMatch>> GetGroupedByDropZoneIdAnswer()
        {
            return Answer.GroupBy(a => a.DropZoneId);
        }
    }
    
    /// <summary>
    /// Holds the ID and position read from one candidate "i" element before it becomes a match.
    /// </summary>
    internal class DragAndDropItem
    {
        public string Id { get; }
        public int X { get; }
        public int Y { get; }

        public DragAndDropItem(string id, int x, int y)
        {
            Id = id;
            X = x;
            Y = y;
        }
    }
    
    /// <summary>
    /// One placement. DropZoneId holds a zone id in Answer, but a drag option id in
    /// DefaultDragOptions.
    /// </summary>
    public class DragAndDropMatch
    {
        public DragAndDropMatch(string zoneId, string optionId, int x, int y)
        {
            DropZoneId = zoneId;
            DragOptionId = optionId;
            X = x;
            Y = y;
        }

        public string DropZoneId { get; }
        public string DragOptionId { get; }

        public int X { get; }

        public int Y { get; }

        /// <summary>
        /// Builds a new element on every read, in the same "i" shape that InjectCandidateResponse
        /// parses.
        /// </summary>
        public XElement AsComponentItem
        {
            get
            {
                var returnValue = new XElement("i");
                returnValue.Add(new XAttribute("ID", DragOptionId));
                returnValue.Add(new XAttribute("x", X));
                returnValue.Add(new XAttribute("y", Y));
                return returnValue;
            }
        }
    }

    /// <summary>
    /// Mark is set only on weighted copies, and isCorrect only on options built for the result
    /// model.
    /// </summary>
    public class DragOption
    {
        public string Id { get; set; }
        public string Value { get; set; }
        public int? MediaId { get; set; }
        public string MediaName { get; set; }
        public int? Mark { get; set; }
        public bool? isCorrect { get; set; }
    }
}
