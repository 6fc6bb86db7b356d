using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model
{
    /// <summary>
    /// Collection item i.e. collection of answers and combinations.
    /// </summary>
    internal class CollectionItem
    {
        /// <summary>
        /// Any attribute or child section that is missing leaves its property null. Consumers have
        /// to handle a null Answers or Combinations list.
        /// </summary>
        public CollectionItem(XElement componentXml)
        {
            if (componentXml.Attribute("id") != null)
            {
                Id = componentXml.Attribute("id").Value;
            }

            if (componentXml.Attribute("type") != null)
            {
                Type = componentXml.Attribute("type").Value;
            }

            //find answers
            var answersXml = componentXml.Element("ANSWERS");
            if (answersXml != null)
            {
                // Only ANSWER elements directly under ANSWERS are read; other child elements are
                // skipped.
                Answers = answersXml.Elements("ANSWER").Select(i => new Answer(i)).ToList();
            }

            //find combinations
            var combinationsXml = componentXml.Element("COMBINATIONS");
            if (combinationsXml != null)
            {
                Combinations = combinationsXml.Elements("COMBINATION").Select(i => new Combination(i)).ToList();
            }
        }

        /// <summary>
        /// Collection item type
        /// </summary>
        public static class CollectionItemType
        {
            public const string Combination = "Combination";
            public const string Shared = "Shared";
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the answers.
        /// </summary>
        /// <value>
        /// The answers.
        /// </value>
        public List<Answer> Answers { get; set; }

        /// <summary>
        /// Gets or sets the combinations.
        /// </summary>
        /// <value>
        /// The combinations.
        /// </value>
        public List<Combination> Combinations { get; set; }

        /// <summary>
        /// Converts this object into a "COLLECTION" component xml.
        /// </summary>
        /// <value>
        /// as component item.
        /// </value>
        public XElement AsComponentItem
        {
            get
            {
                // Id and Type are not written out, so a round trip through this XML loses them.
                var collectionItemXml = new XElement("COLLECTION");
                // Empty or null lists are left out altogether rather than written as empty
                // elements.
                if (Answers != null && Answers.Count > 0)
                {
                    var answersXml = new XElement("ANSWERS");
                    foreach (var answer in Answers)
                    {
                        answersXml.Add(answer.AsComponentItem);
                    }
                    collectionItemXml.Add(answersXml);
                }

                if (Combinations != null && Combinations.Count > 0)
                {
                    var combinationsXml = new XElement("COMBINATIONS");
                    foreach (var combination in Combinations)
                    {
                        combinationsXml.Add(combination.AsComponentItem);
                    }
                    collectionItemXml.Add(combinationsXml);
                }

                return collectionItemXml;
            }
        }
    }
}
