/*
 * Reads a page's XML and collects its correct answers into an ItemCorrectResponses.
 * GetItemCorrectResponses runs three passes over the page's Option elements, for text answers,
 * drag-and-drop pairs and AsC characters, and joins each list into one string. The filter helpers
 * IsTextOption and IsAsCCharacterOption also set flags on the shared result and may rewrite an
 * option's attributes. Those rewrites must happen before the text-answer projection reads the same
 * attribute.
 */
using SecureClientCore.Marking;
using SecureClientCore.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SecureClientCore.Utility
{
    class ResponseHelper
    {
        public ItemCorrectResponses GetItemCorrectResponses(string pageXml)
        {
            var itemCorrectResponses = new ItemCorrectResponses();

            var ascAnswers = new List<string>();
            var dragAndDropAnswers = new List<string>();
            var textAnswers = new List<string>();
            // On null or empty XML all three lists stay empty, so each joined string comes out
            // empty and every flag keeps its default.
            if (!string.IsNullOrEmpty(pageXml))
            {
                var pageXmlDoc = XDocument.Parse(pageXml).Root;
                var xItemType = pageXmlDoc.Attribute("itemTypeKey");
                // The type stays None unless the attribute parses as an int that ItemTypeKey
                // defines; for example "abc" or an undefined number both leave None.
                var itemType = ItemTypeKey.None;
                if (xItemType != null)
                {
                    int type;
                    if (int.TryParse(xItemType.Value, out type))
                    {
                        if (Enum.IsDefined(typeof(ItemTypeKey), type))
                            itemType = (ItemTypeKey)type;
                    }
                }

                if (pageXmlDoc.Descendants("Interaction").Count() > 0)
                    itemCorrectResponses.IsCombinationMark = true;

                // Where runs IsTextOption on each option before Select reads it. Any
                // correctResponse the filter has just filled in or replaced is therefore the value
                // projected here.
                textAnswers = pageXmlDoc.Descendants("Option").Where(item => IsTextOption(item, pageXmlDoc, itemCorrectResponses)).Select(item => new { id = item.Attribute("responseIdentifier").Value, ans = item.Attribute("correctResponse").Value, dcs = item.Attribute("dcs") != null ? item.Attribute("dcs").Value : string.Empty }).ToList().Select(a =>
                {
                    string answer = a.ans;
                    // The answer is rewritten by a character replacement and join only when the
                    // option's dcs is DecimalButton and the page is an EquationType item.
                    if (a.dcs == "DecimalButton" && itemType == ItemTypeKey.EquationType)
                    {
                        if (!string.IsNullOrEmpty(answer))
                        {
                            answer = string.Join(qb.fiw(97390), answer.Replace((char)qe.fja(282), (char)qe.fja(172)));
                        }
                    }
                    return a.id + qb.fiw(97389) + answer;
                }).ToList();

                // An option takes part only when it has the attribute tested in the Where. Its two
                // other attributes are then read without a null check.
                dragAndDropAnswers = pageXmlDoc.Descendants("Option").Where(a => a.HasAttributes && a.Attribute(qb.fiw(97345)) != null).Select(a => a.Attribute(qb.fiw(97373)).Value + qb.fiw(97368) + a.Attribute(qb.fiw(97366)).Value).ToList();

                ascAnswers = pageXmlDoc.Descendants("Option").Where(a => IsAsCCharacterOption(a, itemCorrectResponses)).Select(a => (string)a.Attribute(qb.fiw(97362))).ToList();
            }

            itemCorrectResponses.AsCCharacters = string.Join(qb.fiw(97470), ascAnswers);
            // DragAndDropAns and TextAns are joined with the same separator value.
            itemCorrectResponses.DragAndDropAns = string.Join(qb.fiw(97468), dragAndDropAnswers);
            itemCorrectResponses.TextAns = string.Join(qb.fiw(97468), textAnswers);
            return itemCorrectResponses;
        }

        /// <summary>
        /// Works as a filter with side effects: it returns whether the option counts as a text
        /// answer, and it may set IsCaseSensitive and write the option's correctResponse attribute.
        /// </summary>
        private static bool IsTextOption(XElement option, XElement pageXmlDoc, ItemCorrectResponses itemCorrectResponses)
        {
            if (!option.HasAttributes)
                return false;

            var correctResponse = option.Attribute(qb.fiw(97422));
            var caseSensitive = option.Attribute(qb.fiw(97418));
            var acceptedAnswers = option.Descendants(qb.fiw(97414))
                .Where(a => a.HasAttributes && a.Attribute(qb.fiw(97376)) != null && a.Attribute(qb.fiw(97376)).Value != qb.fiw(97404))
                .Select(a => a.Value)
                .ToList();

            if (correctResponse == null)
            {
                // With no correctResponse and no accepted answers, the option is not a text
                // option.
                if (acceptedAnswers == null || acceptedAnswers.Count <= 0)
                    return false;
                // Joining the accepted answers creates the attribute. This guarantees the write
                // further down and the caller's read both find it.
                option.SetAttributeValue(qb.fiw(97422), string.Join(qb.fiw(97412), acceptedAnswers));
            }

            if (caseSensitive != null)
                itemCorrectResponses.IsCaseSensitive = caseSensitive.Value;

            if (option.Attribute(qb.fiw(97411)) != null)
            {
                var areaResponses = pageXmlDoc.Descendants(qb.fiw(97437))
                    .Where(a => a.HasAttributes && a.Attribute(qb.fiw(97387)) != null && a.Attribute(qb.fiw(97387)).Value == option.Attribute(qb.fiw(97382)).Value)
                    .Select(a => a.Descendants(qb.fiw(97402)))
                    .Select(items => string.Join(qb.fiw(97397), items.Select(a => a.Attribute(qb.fiw(97392)).Value)));
                // Only the first matching element is used, and it overwrites correctResponse.
                var areaResponse = areaResponses.ToList().FirstOrDefault();
                if (areaResponse != null)
                    option.Attribute(qb.fiw(97422)).Value = areaResponse;
            }
            return true;
        }

        private static bool IsAsCCharacterOption(XElement option, ItemCorrectResponses itemCorrectResponses)
        {
            if (!option.HasAttributes)
                return false;

            var styleAttribute = option.Attribute(qb.fiw(97466));
            var weightAttribute = option.Attribute(qb.fiw(97462));
            // IsWeighted is set for any option with the weight attribute, even one rejected below.
            if (weightAttribute != null)
                itemCorrectResponses.IsWeighted = true;

            if (styleAttribute == null)
                return false;
            // A matching style accepts the option outright. Otherwise a weight attribute decides,
            // and with neither the option is rejected.
            if (styleAttribute.Value == qb.fiw(97458))
                return true;
            if (weightAttribute != null)
                return weightAttribute.Value != qb.fiw(97456);
            return false;
        }
    }
}
