/*
 * Builds an ItemCorrectResponses summary from a feedback page given as an XML string by running
 * three separate passes over the root's interaction elements. The first pass produces "id;answer"
 * text answers. While it runs it also rewrites each kept element's response-described-by attribute
 * in place. The third pass reads that rewritten XML, so the order of the passes matters. The item
 * type from the root attribute only changes how numeric-entry answers are formatted. An empty or
 * null score skips parsing and yields empty strings and default flags.
 */
using SecureClientCore.Marking;
using SecureClientCore.Model;
using System.Linq;
using System.Xml.Linq;

using System.Collections.Generic;
using System;

namespace SecureClientCore.Utility
{
  class ResponseHelper 
  {
    /// <summary>
    /// The three lists start empty, so when score is null or empty each string property is still
    /// set, to an empty string, rather than left unset.
    /// </summary>
    public ItemCorrectResponses GetCorrectResponseAscChar(string score)
    {
      ItemCorrectResponses itemCorrectResponses = new ItemCorrectResponses();
      List<string> interactionWithTexts = new List<string>();
      List<string> itemDragAndDropCorrectResponse = new List<string>();
      List<string> interactionsWithWeights = new List<string>();

      if (!string.IsNullOrEmpty(score)){
        var pageXmlDoc = XDocument.Parse(score).Root;

        var itemTypeString = pageXmlDoc.Attribute(SharedConstants.Strings.FEEDBACKPAGESXMLATTRIBUTENAMEITEMTYPE);
        // Stays Empty unless the attribute exists, parses as an int and matches a defined
        // ItemTypeKey value; for example "abc" or an undefined number both leave it Empty.
        ItemTypeKey itemType = ItemTypeKey.Empty;

        if (itemTypeString != null)
        {
          if (int.TryParse(itemTypeString.Value, out int parsedItemType))
          {
            if (Enum.IsDefined(typeof(SecureClientCore.Model.ItemTypeKey), parsedItemType))
            {
              itemType = (ItemTypeKey)parsedItemType;
            }
          }
        }
          
        // Set as soon as at least one interaction element exists, whether or not any of them later
        // survives the filters below.
        if (pageXmlDoc.Descendants(SharedConstants.Strings.FEEDBACKPAGESXMLINTERACTIONELEMENTNAME).Count() > 0)
        {
          itemCorrectResponses.IsCombinationMark = true;
        }
        // The Where lambda runs lazily, element by element, when ToList executes, so its attribute
        // writes and flag updates happen before the later passes start.
        interactionsWithWeights = pageXmlDoc.Descendants(SharedConstants.Strings.FEEDBACKPAGESXMLINTERACTIONELEMENTNAME)
                                            .Where(a => {
                                              if (!a.HasAttributes) return false;

                                              var responseDescribedby = a.Attribute(Strings.FeedbackItemAttributeResponseDescribedby);
                                              var caseSensitive = a.Attribute(Strings.FeedbackItemAttributeResponseLocation);
                                              // Collects the text of child response elements whose
                                              // location attribute is present and differs from the
                                              // content marker; these supply a described-by value
                                              // when the element has none.
                                              var interactionTexts = a.Descendants(Strings.FeedbackItemElementNameDCSCorresponse)
                                                                      .Where(t => {
                                                                                    if (!t.HasAttributes) return false;
                                                                                    var responseLocationType = t.Attribute(Strings.FeedbackItemAttributeResponseLocation);
                                                                                    return responseLocationType != null && responseLocationType.Value != Strings.StringContent;
                                                                      })
                                                                      .Select(t => t.Value)
                                                                      .ToList();
                                              // An element with no described-by attribute and no
                                              // such child texts is dropped; otherwise the texts
                                              // joined by spaces become its new described-by
                                              // attribute, for example "a" and "b" give "a b".
                                              if (responseDescribedby == null)
                                              {
                                                if (interactionTexts == null || interactionTexts.Count <= 0)
                                                {
                                                  return false;
                                                }
                                                a.SetAttributeValue(Strings.FeedbackItemAttributeResponseDescribedby, String.Join(" ", interactionTexts));
                                              }
                                              // IsCaseSensitive is overwritten on every kept
                                              // element that has the location attribute, so the
                                              // last such element in document order decides its
                                              // value.
                                              if (caseSensitive != null)
                                              {
                                                itemCorrectResponses.IsCaseSensitive = caseSensitive.Value;
                                              }
                                              // For weighted elements, the described-by value is
                                              // replaced from the first process-comment element in
                                              // the whole page whose directive equals this
                                              // element's weighted value. That replacement joins
                                              // the target-encoding attributes of its
                                              // natural-language descendants with
                                              // StringSplitIdChar.
                                              if (a.Attribute(Strings.FeedbackItemAttributeResponseWeighted) != null)
                                              {
                                                var interactionIsCaseSensitive = from ie in pageXmlDoc.Descendants(Strings.FeedbackItemElementNameDCSProcessComment)
                                                                                 where ie.HasAttributes && ie.Attribute(Strings.FeedbackItemAttributeDirective) != null &&
                                                                                       ie.Attribute(Strings.FeedbackItemAttributeDirective).Value == a.Attribute(Strings.FeedbackItemAttributeResponseWeighted).Value
                                                                                 select ie.Descendants(Strings.FeedbackItemElementNameDCSNaturalLang);

                                                var responseIsCaseSensitive = interactionIsCaseSensitive.Select(bzh => {
                                                                                                                  string responseJoin = Strings.StringSplitIdChar;
                                                                                                                  var bzi = (bzh);
                                                                                                                  return String.Join(responseJoin, bzi.Select(ej => ej
                                                                                                                  .Attribute(Strings.FeedbackItemAttributeTargetEncoding).Value));
                                                                                                                });
                                                // FirstOrDefault is null when no directive matches,
                                                // which leaves the described-by value from the
                                                // earlier step unchanged.
                                                var weightedResponse = responseIsCaseSensitive.ToList().FirstOrDefault();
                                                if (weightedResponse != null)
                                                {
                                                  a.Attribute(Strings.FeedbackItemAttributeResponseDescribedby).Value = weightedResponse;
                                                }
                                              }
                                              return true;
                                              })
                                              .Select(a => new
                                                          {
                                                            id = a.Attribute((Strings.FeedbackItemAttributeInteractionId)).Value,
                                                            ans = a.Attribute(Strings.FeedbackItemAttributeDCSAnswer).Value,
                                                            dcs = (a.Attribute(Strings.FeedbackItemAttributeDCSElement)) != null ? a.Attribute(Strings.FeedbackItemAttributeDCSElement).Value : string.Empty
                                                          })
                                              .ToList().Select(a => {
                                                  // Only answers from elements whose DCS element value
                                                  // equals the correspondence tag, on numeric-entry
                                                  // items, are altered. Each '-' is replaced by the
                                                  // character for code point 8722, so "-5" becomes
                                                  // that character followed by "5". Joining a
                                                  // one-element array returns that element unchanged.
                                                  string ans = a.ans;
                                                  if(a.dcs == Strings.StringCorresponseTag && itemType == ItemTypeKey.numericEntryInteraction)
                                                  {
                                                    if (!string.IsNullOrEmpty(ans))
                                                    {
                                                      ans = string.Join(" , ", new string[] { ans.Replace('-', Char.ConvertFromUtf32(8722)[0]) });
                                                    }
                                                  }
                                              // Each entry has the form "id;answer", for example
                                              // "q1;42".
                                              return a.id + ";" + ans;
                                          })
                                              .ToList();
        // Every interaction element carrying a DCS element attribute contributes its answer and
        // its sid, joined by StringAsCharactersSplitchar.
        itemDragAndDropCorrectResponse = pageXmlDoc.Descendants(SharedConstants.Strings.FEEDBACKPAGESXMLINTERACTIONELEMENTNAME)
                                              .Where(a => a.HasAttributes && a.Attribute(Strings.FeedbackItemAttributeDCSElement) != null)
                                              .Select(on => on.Attribute(Strings.FeedbackItemAttributeDCSAnswer).Value + Strings.StringAsCharactersSplitchar + on.Attribute(Strings.FeedbackItemAttributeDCSSid).Value)
                                              .ToList();

        interactionWithTexts = pageXmlDoc.Descendants(SharedConstants.Strings.FEEDBACKPAGESXMLINTERACTIONELEMENTNAME)
                                            .Where(a => {
                                                          if (!a.HasAttributes) return false;
                                                          var responseLocationType = a.Attribute(Strings.FeedbackItemAttributeResponseLocation);
                                                          // This sees the described-by attributes added by the
                                                          // first pass. IsWeighted is set before the location
                                                          // checks, so an element that is filtered out here
                                                          // can still make it true.
                                                          var responseLocationType2 = a.Attribute(Strings.FeedbackItemAttributeResponseDescribedby);
                                                          if (responseLocationType2 != null)
                                                          {
                                                            itemCorrectResponses.IsWeighted = true;
                                                          }
                                                          // An element is kept when its location equals the
                                                          // content value, or when it has a described-by
                                                          // attribute whose value is not the own-textbox
                                                          // value.
                                                          if (responseLocationType == null) return false;
                                                          if (responseLocationType.Value == SharedConstants.Strings.FEEDBACKPAGESXMLATTRIBUTEVALUERESPONSELOCATIONTYPECONTENT) return true;
                                                          return responseLocationType2 != null &&
                                                                 responseLocationType2.Value != SharedConstants.Strings.FEEDBACKPAGESXMLATTRIBUTEVALUERESPONSELOCATIONTYPEOWNTEXTBOX;
                                            })
                                            .Select(a => (string)a.Attribute(Strings.FeedbackItemAttributeDCSSubType))
                                            .ToList();
      }

      // Each list is joined with " ; ", so two entries "q1;42" and "q2;7" become "q1;42 ; q2;7".
      itemCorrectResponses.AsCCharacters = string.Join(" ; ", interactionWithTexts);
      itemCorrectResponses.DragAndDropAns = string.Join(" ; ", itemDragAndDropCorrectResponse);
      itemCorrectResponses.TextAns = string.Join(" ; ", interactionsWithWeights);
      return itemCorrectResponses;
    } 
  }
}
