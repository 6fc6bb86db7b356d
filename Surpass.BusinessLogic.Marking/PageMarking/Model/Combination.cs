using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Components.GapFill;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model
{
    internal class Combination
    {
        public Combination(XElement componentXml)
        {
            //find combination items
            Items= componentXml.Elements("ITM").Select(i=>new CombinationItem(i)).ToList();
        }

        /// <summary>
        /// Gets or sets the combination items
        /// </summary>
        /// <value>
        /// The combination items.
        /// </value>
        public List<CombinationItem> Items { get; set; }

        /// <summary>
        /// Returns a "Combination" as a component item (i.e. xml)
        /// </summary>
        /// <value>
        /// As component item.
        /// </value>
        public XElement AsComponentItem
        {
            get
            {
                var combinationXml=new XElement("COMBINATION");

                if (Items != null && Items.Count > 0)
                {
                    foreach (var item in Items)
                    {
                        combinationXml.Add(item.AsComponentItem);
                    }
                }

                return combinationXml;
            }
        }

        /// <summary>
        /// This function determines based on correct matching of set of items whether correct mark should be rewarded or not.
        /// Gap fill with no mark will be matched but the mark will be ignored.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns></returns>
        public bool IsMatch(List<GapFillItem> items)
        {
            // Every gap must match. An empty items list therefore counts as a match.
            return items.All(item =>
            {
                // Gaps are paired with combination items by Id. A gap with no entry fails the
                // whole match.
                var matchingCombinationItem=Items.FirstOrDefault(i => i.Id == item.Id);
                return IsValidAnswer(item, matchingCombinationItem);
            });
        }

        private bool IsValidAnswer(GapFillItem item, CombinationItem combItem)
        {
            if(combItem == null)
            {
                return false;
            }

            // Both texts are trimmed before comparing, so surrounding whitespace never affects the
            // result. A null CurrentText or Answer throws here.
            var mark = item.CheckGapFillResponse(item.CurrentText.Trim(), combItem.Answer.Trim());
            // Any positive mark counts as a match; the mark's size is ignored.
            return mark > 0;
        }

    }
}
