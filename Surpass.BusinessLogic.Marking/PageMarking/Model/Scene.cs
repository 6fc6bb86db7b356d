/*
 * Builds the marking model of one page from its definition XML, then fills it with a candidate's
 * answers, marks it and serialises the result. The constructor turns each recognised "C" element
 * into a markable component and links hint components to the components they hint. Components hold
 * no answers until InjectCandidateResponse runs, so Mark, Attempted and Serialise reflect the
 * candidate only after it. The page mark is the average of the non-hint component marks, and
 * rescoring rules reach components by matching id.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Components;
    using Components.Cqt;
    using Components.Custom;
    using Components.DragAndDrop;
    using Components.FileAttach;
    using Components.GapFill;
    using Components.Hotspot;
    using Components.MultipleChoice;
    using Components.SelectFromAList;
    using Components.VoiceCapture;
    using Surpass.Common.Utility.Xml;
    using Interfaces;
    using Rescoring.Internal;
    using Utility;

    /// <summary>
    /// Object model representing the <see cref="Scene"/> object.
    /// </summary>
    internal class Scene : Component
    {
        #region Constants

        /// <summary>
        /// A Tooltip component whose first "I" element has this "fun" value is treated as a file
        /// attachment.
        /// </summary>
        private const string FileAttachFunAttributeValue = "10";

        #endregion Constants

        /// <summary>
        /// Gets the scene marks.
        /// </summary>
        /// <value>The marks.</value>
        public decimal UserMark { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Scene"/> is current.
        /// </summary>
        /// <value><c>true</c> if current; otherwise, <c>false</c>.</value>
        public bool Current { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Scene"/> is attempted.
        /// </summary>
        /// <value><c>true</c> if attempted; otherwise, <c>false</c>.</value>
        public bool Attempted
        {
            get
            {
                // A scene counts as attempted when any attemptable component is attempted, or when
                // a scanned response exists even if no component was answered.
                var attemptableComponents = this.Components.OfType<IAttemptableComponent>();
                return attemptableComponents.Any(c => c.Attempted) || HasScannedResponse;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Scene"/> has a scanned response.
        /// </summary>
        /// <value><c>true</c> if a scanned response exists; otherwise, <c>false</c>.</value>
        public bool HasScannedResponse { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Scene"/> is answered correctly.
        /// </summary>
        /// <value><c>true</c> if answered correctly; otherwise, <c>false</c>.</value>
        public bool AnsweredCorrectly => this.Components.Where(c => string.IsNullOrEmpty(c.HintedComponentId) && c is GapFill).All(c => c.AnsweredCorrectly);

        #region Properties

        /// <summary>
        /// Gets or sets the page components.
        /// </summary>
        /// <value>The page components.</value>
        public IList<IMarkableComponent> Components { get; set; }

        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="Scene"/> class.
        /// </summary>
        /// <param name="pageXmlDoc">The page XML document.</param>
        public Scene(XElement pageXmlDoc)
        {
            this.Id = pageXmlDoc.GetAttributeValue("ID", string.Empty);
            this.Components = new List<IMarkableComponent>();

            // Each COLLECTIONS element replaces colItems, so only the last one's list is kept, and
            // GapFill receives null when there is none.
            List<CollectionItem> colItems = null;
            foreach (var xElement in pageXmlDoc.Elements("COLLECTIONS"))
            {
                colItems = new List<CollectionItem>();
                foreach (var element in xElement.Elements("COLLECTION"))
                {
                    colItems.Add(new CollectionItem(element));
                }
            }

            foreach (var componentXml in pageXmlDoc.Elements("C"))
            {
                // An element whose "typ" does not parse as an EComponentType is skipped, and so is
                // a parsed type with no case below.
                if (Enum.TryParse(
                    componentXml.GetAttributeValue("typ", string.Empty),
                    out EComponentType type))
                {
                    switch (type)
                    {
                        // These types get no component, so they add nothing to the mark, to
                        // Attempted or to the serialised output.
                        case EComponentType.Sketch:
                        case EComponentType.FreehandPrimitive:
                        case EComponentType.Answerarea:
                        case EComponentType.Freehand:
                        case EComponentType.Matchlist:
                        case EComponentType.Ballistics:
                        case EComponentType.MediaPlayer:
                        case EComponentType.LabelGraphic:
                        case EComponentType.CountdownTimer:
                        case EComponentType.Tbs:
                            break;
                        case EComponentType.MultipleChoice:
                            // MultipleChoice receives the whole page element as well as its own
                            // element.
                            this.Components.Add(new MultipleChoice(componentXml, pageXmlDoc));
                            break;
                        case EComponentType.Gapfill:
                            this.Components.Add(new GapFill(componentXml, colItems));
                            break;
                        case EComponentType.VoiceCapture:
                            this.Components.Add(new VoiceCapture(componentXml));
                            break;
                        case EComponentType.Tooltip:
                            // A Tooltip becomes a FileAttach when "fun" matches. Otherwise only a
                            // tooltip with no "tool" descendant becomes Unsupported, and the rest
                            // are dropped.
                            if (componentXml.Element("I").GetAttributeValue<string>("fun", null) == FileAttachFunAttributeValue)
                            {
                                this.Components.Add(new FileAttach(componentXml));
                            }
                            else if (!componentXml.Descendants("tool").Any())
                            {
                                this.Components.Add(new Unsupported(componentXml));
                            }
                            break;
                        case EComponentType.Likert:
                            this.Components.Add(new Likert(componentXml));
                            break;
                        case EComponentType.Custom:
                        case EComponentType.FractionEntry:
                            // A custom component with no markable group is replaced by
                            // Unsupported, which replays the recorded "ua" and "um" values
                            // instead.
                            var customComponent = new CustomComponent(componentXml);
                            if (customComponent.MarkableGroup == null)
                            {
                                this.Components.Add(new Unsupported(componentXml));
                            }
                            else
                            {
                                this.Components.Add(customComponent);
                            }
                            break;
                        case EComponentType.ImageMap:
                            this.Components.Add(new HotspotComponent(componentXml));
                            break;
                        case EComponentType.DragAndDrop:
                            this.Components.Add(new DragAndDropComponent(componentXml));
                            break;
                        case EComponentType.SelectFromAList:
                            this.Components.Add(new SelectFromAListComponent(componentXml));
                            break;
                        case EComponentType.Cqt:
                        case EComponentType.CqtTable:
                            this.Components.Add(new CustomQuestionType(componentXml));
                            break;
                    }
                }
            }

            //process Hints
            foreach (var component in this.Components)
            {
                //if this is hint then find it's parent component and add it
                if (!string.IsNullOrEmpty(component.HintedComponentId))
                {
                    // A hint is attached to the first component whose Id equals its
                    // HintedComponentId and is left unattached when none matches. Hints also stay
                    // in Components, which is why Mark and AnsweredCorrectly filter them out.
                    this.Components.FirstOrDefault(c => c.Id.Equals(component.HintedComponentId))?.HintsComponents.Add(component);
                }
            }
        }

        /// <summary>
        /// Injects the candidate response.
        /// </summary>
        /// <param name="candidateXmlDoc">The candidate XML document.</param>
        public void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            foreach (var component in this.Components)
            {
                // Each component receives the candidate "c" element whose "id" equals its own, and
                // the lookup result is passed on as it is.
                var correspondingCandidateComponent = this.GetCorrespondingElementInCandidateXml(
                    candidateXmlDoc,
                    "c",
                    "id",
                    component.Id);
                component.InjectCandidateResponse(correspondingCandidateComponent);
            }

            // Scanned responses are looked up above the page element, and HasScannedResponse is
            // true only if that element exists and has child elements.
            var scannedResponses = candidateXmlDoc.GetXElementFromHigherLevel("scannedResponses");

            this.HasScannedResponse = scannedResponses?.HasElements ?? false;
        }

        /// <summary>
        /// Marks this instance.
        /// </summary>
        public decimal Mark()
        {
            // For example, non-hint marks of 1, 0.5 and 0 give 1.5 / 3 = 0.5, while hint
            // components add nothing and are not counted in n.
            var mark = default(decimal);
            var n = 0;
            foreach (var component in this.Components.OfType<IMarkableComponent>())
            {
                if (string.IsNullOrEmpty(component.HintedComponentId))
                {
                    mark += component.Mark();
                    n++;
                }
            }
            // The guard checks n, so a page that holds only hints returns the summed mark
            // without dividing.
            return n > 0 ? mark / n : mark;
        }

        public override XElement Serialise()
        {
            var result = new XElement("s");

            result.Add(new XAttribute("id", this.Id));
            result.Add(new XAttribute("ua", SerialiseBool(this.Attempted)));
            // Serialising recomputes the mark, which calls each component's Mark again.
            result.Add(new XAttribute("um", this.Mark()));

            // Only attemptable components are written as children, and each one writes its own
            // element.
            foreach (var attemptableComponent in this.Components.OfType<IAttemptableComponent>())
            {
                result.Add(attemptableComponent.Serialise());
            }

            return result;
        }

        public void ApplyRescoringRule(RescoredSceneRule rule)
        {
            // Each component rule is applied to every component whose Id equals the rule's Id. A
            // rule with no matching id, or a null rule list, changes nothing.
            var componentRules = rule.RescoringComponentRule;
            if (componentRules != null)
            {
                foreach (var componentRule in componentRules)
                {
                    foreach (var component in Components)
                    {
                        if (component.Id == componentRule.Id)
                        {
                            (component as MultipleChoice).ApplyRescoringRule(componentRule);
                        }
                    }
                }
            }
        }
    }
}
