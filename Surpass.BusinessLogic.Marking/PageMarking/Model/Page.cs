/*
 * Builds the marking model for one page from its XML, reading page attributes and turning each S
 * element into a Scene. The constructor then injects the candidate response and, when a rescoring
 * rule is given, translates it with PageRuleTranslator and applies it to scenes with matching ids.
 * Mark averages component marks weighted by component weight, then applies the threshold and
 * absolute rules. Serialise writes the attempted flag, a freshly computed mark, the current scene
 * and every scene. The content-authoring type is inferred once from the XML and feeds both
 * FindItemType and rule translation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Surpass.BusinessLogic.Marking.Results.Model;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal;
using Surpass.BusinessLogic.Marking.Utility;
using Surpass.Common.Model.Items;
using Surpass.Common.Model.Utilities.Mathematics;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model
{
    internal class Page : Component
    {
        /// <summary>
        /// Set once in the constructor; FindItemType falls back to MultipleResponse when it is null
        /// or blank.
        /// </summary>
        private readonly string _pageContentAuthorType;

        #region Properties

        public int Version { get; set; }

        public EItemTypeKey ItemTypeKey { get; set; }

        public IList<Scene> Scenes { get; set; }

        public EMarkingMethod MarkingMethod { get; set; }

        public decimal? MarkingThreshold { get; set; }
        public EItemMarkingType MarkingType { get; set; }
        public bool HasLearningOutcomes { get; set; }
        #endregion

        public Page(XElement pageXmlDoc):this(pageXmlDoc,null,null)
        {
            
        }

        public Page(XElement pageXmlDoc, XElement candidateXmlDoc, RescoredPageRule rescoredPageRule = null)
        {
            Id = pageXmlDoc.GetAttributeValue("ID", string.Empty);
            _pageContentAuthorType = IndentifyContentAuthoringType(pageXmlDoc);
            Version = pageXmlDoc.GetAttributeValue("ver", 0);
            // When typ is absent, 12 is used as the item type key.
            int itemTypeKey = pageXmlDoc.GetAttributeValue("typ", 12);
            ItemTypeKey = (EItemTypeKey) itemTypeKey;
            MarkingThreshold = pageXmlDoc.GetAttributeValue<decimal?>("markingThreshold", null);
            MarkingMethod = pageXmlDoc.GetAttributeValue("maM", EMarkingMethod.Cumulative);
          
            // The candidate XML uses a lowercase id attribute while the page uses ID; a mismatch
            // throws before any scene is built.
            if (candidateXmlDoc != null)
            {
                string candidatePageId = candidateXmlDoc.GetAttributeValue("id", string.Empty);
                if (Id != candidatePageId)
                {
                    throw new Exception("page id " + Id + " & candidate id " + candidatePageId + " xmls do not match");
                }
            }
            Scenes = new List<Scene>();
            
            var scenes = pageXmlDoc.Elements("S").Select(oneScene => new Scene(oneScene));
            
            foreach (var scene in scenes)
            {
                Scenes.Add(scene);
            }
            
            // Responses are injected before rescoring rules, so the rules act on scenes that
            // already hold candidate answers.
            InjectCandidateResponse(candidateXmlDoc);
            if (rescoredPageRule != null)
            {
                // Recomputes the same value already held in _pageContentAuthorType.
                var contentType = IndentifyContentAuthoringType(pageXmlDoc);
                var converter = new PageRuleTranslator(this);
                var rescoredPageRuleInternal = converter.Convert(rescoredPageRule, contentType);
                ApplyRescoringRules(rescoredPageRuleInternal);
            }
            // The leading // makes XPath search from the root of the tree holding pageXmlDoc, not
            // only below the page element.
            var markingTypeString = pageXmlDoc.XPathSelectElement("//metaData/PAGE/MarkingType")?.Value;
            // A missing element gives null, which TryParse rejects, so MarkingType becomes None.
            MarkingType = Enum.TryParse(markingTypeString,out EItemMarkingType markingType)? markingType:EItemMarkingType.None;
            HasLearningOutcomes = pageXmlDoc.XPathSelectElements("//metaData/PAGE/LO").Any();
        }
        

        /// <summary>
        /// Every scene whose Id equals a rule's Id receives that rule; rules with no matching scene
        /// are ignored.
        /// </summary>
        public void ApplyRescoringRules(RescoredPageRuleInternal rescoredPageRule)
        {
            var rescoredScenesRules = rescoredPageRule.ScenesRule;
            if (rescoredScenesRules != null)
            {
                foreach (var resoredSceneRule in rescoredScenesRules)
                {
                    foreach (var candidateScene in Scenes)
                    {
                        if (candidateScene.Id == resoredSceneRule.Id)
                            candidateScene.ApplyRescoringRule(resoredSceneRule);
                    }
                }
            }
        }

        public void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            string currentScene = null;
            try
            {
                // Any exception while reading cs is swallowed and leaves currentScene null, so no
                // scene becomes current.
                currentScene = candidateXmlDoc.GetAttributeValue("cs", string.Empty);
            }
            catch (Exception)
            {
                //candidate 4.1 response 
            }


            foreach (var scene in Scenes)
            {
                var candidateChildElement = GetCorrespondingElementInCandidateXml(candidateXmlDoc, "s", "id", scene.Id);

                scene.InjectCandidateResponse(candidateChildElement);
                // Only the scene whose id equals the candidate's cs value is flagged current; the
                // rest are reset to false.
                scene.Current = currentScene != null && currentScene == scene.Id;

            }
        }

        /// <summary>
        /// Example: weights 2 and 1 with marks 0.5 and 1 give weighted marks 1 and 1, so the page
        /// mark is 2 / 3, rounded to 0.666666667.
        /// </summary>
        public decimal Mark()
        {
            var pageMark = new decimal();
            decimal pageTotalWeight = 0.0M;
            decimal pageWeightedMarksSum = 0.0M;
            foreach (Scene scene in Scenes)
            {
                decimal sceneTotalWeight = 0.0M;
                decimal sceneWeightedMarksSum = 0.0M;
                if (scene.Components.Count != 0)
                {
                    foreach (IMarkableComponent component in scene.Components)
                    {
                        // Not-marked components and hint components, which have a
                        // HintedComponentId, add neither weight nor mark.
                        if (component.MarkingMethod != EMarkingMethod.NotMarked && string.IsNullOrEmpty(component.HintedComponentId))
                        {
                            decimal componentWeight = component.Weight;
                            // Internal marking with learning outcomes forces each weighted mark to
                            // 0 while its weight still counts, so the page mark ends at 0.
                            decimal weightedMark = MarkingType == EItemMarkingType.Internal && HasLearningOutcomes
                                ? 0
                                : component.Mark() * componentWeight;
                            // Each weighted mark is rounded to 9 places before it is added to the
                            // scene and page sums.
                            weightedMark = SurpassMath.Round(weightedMark, 9, MidpointRounding.AwayFromZero);
                            sceneTotalWeight += componentWeight;
                            sceneWeightedMarksSum += weightedMark;
                            pageTotalWeight += componentWeight;
                            pageWeightedMarksSum += weightedMark;
                           
                        }
                   
                    }
                    // Scenes without components are skipped, so their UserMark is left unchanged.
                    scene.UserMark = sceneWeightedMarksSum == 0 || sceneTotalWeight == 0
                            ? 0
                            : (sceneWeightedMarksSum / sceneTotalWeight);
                }
            }

            // A zero sum yields 0 before the threshold is checked, so a threshold cannot raise a
            // page with no marks.
            if (pageWeightedMarksSum == 0 || pageTotalWeight == 0)
                pageMark = 0;
            else
            {
                pageMark = pageWeightedMarksSum / pageTotalWeight;
                // The threshold runs before the absolute check, so a page at or above it becomes 1
                // and survives the absolute rule.
                if (MarkingThreshold != null && pageMark >= MarkingThreshold) pageMark = 1;
                if (MarkingMethod == EMarkingMethod.Absolute && pageMark != 1) pageMark = 0;
        }
            return SurpassMath.Round(pageMark, 9, MidpointRounding.AwayFromZero);
        }


        public bool Attempted => Scenes.Any(s => s.Attempted);

        /// <summary>
        /// All returns true when Scenes is empty.
        /// </summary>
        public bool AnsweredCorrectly => Scenes.All(s => s.AnsweredCorrectly);

        public override XElement Serialise()
        {
            var elem = new XElement("p");

            elem.Add(new XAttribute("id",Id));
            elem.Add(new XAttribute("ua", SerialiseBool(Attempted)));
            // Mark is recomputed on each call rather than cached.
            elem.Add(new XAttribute("um", Mark()));
           var currentScene = Scenes.FirstOrDefault(o => o.Current);
            if (currentScene != null) elem.Add(new XAttribute("cs", currentScene.Id));
            foreach (var scene in Scenes) { elem.Add(scene.Serialise()); }

            return elem;
            
        }

        public EItemTypeKey FindItemType() //public to be unit tested
        {
            var contentType = _pageContentAuthorType;
            if (string.IsNullOrWhiteSpace(contentType))
            {
                contentType = ((int) EItemTypeKey.MultipleResponse).ToString();
            }
            // Enum.Parse accepts a numeric string or a defined member name and throws on anything
            // else.
            return (EItemTypeKey) Enum.Parse(typeof(EItemTypeKey), contentType);
        }

        /// <summary>
        /// Checks run in order: a caType on any component, then the page typ, then the label text
        /// of typ 10 items, then the structure of the first typ 10 component; null if none applies.
        /// </summary>
        private string IndentifyContentAuthoringType(XElement pageXmlDoc)
        {
            // Takes the first non-empty caType in document order across all S/C elements.
            var hasCompoundComponentWithContentAuthoringType = pageXmlDoc.Elements("S").Elements("C")
                .Select(x => x.GetAttributeValue("caType", (string)null)).Distinct()
                .Where(x => !string.IsNullOrEmpty(x))
                .FirstOrDefault();

            if (!string.IsNullOrEmpty(hasCompoundComponentWithContentAuthoringType))
            {
                return hasCompoundComponentWithContentAuthoringType;
            }

            var contentType = pageXmlDoc.GetAttributeValue("typ", (string)null);
            if (!string.IsNullOrEmpty(contentType))
            {
                return contentType;
            }

            var contentType2 =
                pageXmlDoc.Elements("S")
                .Elements("C")
                .Where(x => x.GetAttributeValue("typ", (string)null) == "10")
                .Elements("I")
                .Select(x => x.GetAttributeValue("alT", (string)null)).Distinct()
                .Where(x => !string.IsNullOrEmpty(x) && x.Contains("[state] [textvalue]")).FirstOrDefault();

            if (!string.IsNullOrEmpty(contentType2))
            {
                // Drops the character before "[state]", so "Multiple Choice [state] [textvalue]"
                // yields "Multiple Choice".
                var type = contentType2.Substring(0, contentType2.IndexOf("[state]", StringComparison.InvariantCulture) - 1);
                // Unrecognised prefixes fall through to the structural checks below.
                switch (type)
                {
                    case "Either / Or":
                        return ((int)EItemTypeKey.EitherOr).ToString();
                    case "Multiple Choice":
                        return ((int)EItemTypeKey.MultipleChoice).ToString();
                    case "Multiple Response":
                        return ((int)EItemTypeKey.MultipleResponse).ToString();
                }
            }

            var multipleChoiceComponent = pageXmlDoc.Elements("S").Elements("C").FirstOrDefault(x => x.GetAttributeValue("typ", (string)null) == "10");
            if (multipleChoiceComponent == null)
            {
                return null;
            }

            // Any CB element under M marks the component as multiple response.
            if (multipleChoiceComponent.Elements("M").Elements("CB").Any())
            {
                return ((int)EItemTypeKey.MultipleResponse).ToString();
            }

            var hotspotItems = multipleChoiceComponent.Elements("I").ToList();
            var correctHotspot = hotspotItems.Where(x => x.GetAttributeValue("cor", (string)null) == "1");
            // With exactly one correct item, two items give EitherOr and more give MultipleChoice;
            // zero or several correct items return null.
            if (correctHotspot.Count() == 1)
            {
                return
                    hotspotItems.Count == 2 ? ((int)EItemTypeKey.EitherOr).ToString() : ((int)EItemTypeKey.MultipleChoice).ToString();
            }
            return null;
        }
    }
}
