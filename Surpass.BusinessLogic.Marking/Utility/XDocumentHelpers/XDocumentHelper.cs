/*
 * Provides operations on LINQ to XML trees addressed by XPath: copying attribute values from one
 * node to another, swapping a child node for a replacement, and wrapping a list of elements in a
 * parsed root. Every lookup goes through XPathSelectElement, which returns only the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Surpass.BusinessLogic.Marking.Exceptions;

namespace Surpass.BusinessLogic.Marking.Utility.XDocumentHelpers
{
    public static class XDocumentHelper
    {
        /// <summary>
        /// sourceTargetAttributes maps a source attribute name to a target attribute name and must
        /// hold at least one pair, since First throws on an empty dictionary. Node names are XPath
        /// relative to rawXElement unless a match string is given; in that case "//" + name + match
        /// string is searched from the document root.
        /// </summary>
        public static XElement UpdateTargetNodeAtrributesFromSourceNodeAttributes(Dictionary<string, string> sourceTargetAttributes, XElement rawXElement, String sourceNodeName,
            String targetNodeName, String sourceNodeNameAttributeMatchString = null, String targetNodeNameAttributeMatchString = null)
        {
            var firstPair = sourceTargetAttributes.First();
            String childMatchingTarget = String.Empty;

            foreach (KeyValuePair<string, string> pair in sourceTargetAttributes)
            {
                var sourceValue = sourceNodeNameAttributeMatchString == null
                    ? rawXElement?.XPathSelectElement(sourceNodeName ?? "")?.Attribute(pair.Key)?.Value
                    : rawXElement.XPathSelectElement("//" + sourceNodeName + sourceNodeNameAttributeMatchString)
                        ?.Attribute(pair.Key)?.Value;

                var targetValue = targetNodeNameAttributeMatchString == null
                    ? rawXElement?.XPathSelectElement(targetNodeName ?? "")?.Attribute(pair.Value)?.Value
                    : rawXElement?.XPathSelectElement("//" + targetNodeName + targetNodeNameAttributeMatchString)?.Attribute(pair.Value)?.Value;

                // Only differing values are written; values that are equal and null mean that
                // neither lookup found its attribute, and that case throws.
                if (sourceValue != targetValue)
                {
                    if (targetNodeNameAttributeMatchString == null)
                    {
                        rawXElement.XPathSelectElement(targetNodeName ?? "").Attribute(pair.Value)
                            .SetValue(sourceValue);
                    }
                    else
                    {
                        // The first pair may change the very attribute that the target match
                        // string filters on, so a new predicate holding the written value is built
                        // to find the same node for later pairs.
                        if (pair.Equals(firstPair))
                        {
                            XAttribute attrib = rawXElement.XPathSelectElement("//" + targetNodeName + targetNodeNameAttributeMatchString)
                                .Attribute(pair.Value);
                            attrib?.SetValue(sourceValue);
                            // Takes the attribute name between "@" and "=", assuming the match
                            // string starts like "[@name="; e.g. "[@id='5']" gives "id", and with
                            // source value "7" the new predicate is "[@id='7']".
                            childMatchingTarget = targetNodeNameAttributeMatchString.Substring(targetNodeNameAttributeMatchString.IndexOf("@", StringComparison.Ordinal) + 1, targetNodeNameAttributeMatchString.IndexOf("=", StringComparison.Ordinal) - 2).Trim();
                            childMatchingTarget = "[@" + childMatchingTarget + "='" + sourceValue + "']";
                        }
                        else
                        {
                            rawXElement.XPathSelectElement(childMatchingTarget == String.Empty
                                    ? "//" + targetNodeName + targetNodeNameAttributeMatchString
                                    : targetNodeName + childMatchingTarget)
                                .Attribute(pair.Value).SetValue(sourceValue);
                        }
                    }
                }
                else if (sourceValue == null || targetValue == null)
                {
                    throw new UtilityXDocumentHelperException("invalid source or target mapping values, check attribute and node names.");
                }
            }
            return rawXElement;
        }

        public static XElement RemoveChildNodeIfExistsAndReplaceWithSelection(XElement parentNode,
         XElement replacementNode, String nodeName)
        {
            // Returns parentNode when the named node was found with a parent or a replacement was
            // given, after removing the found node and appending the replacement at the end of
            // parentNode. Otherwise it returns null and changes nothing.
            var nodeToRemove = parentNode.XPathSelectElement(nodeName ?? "");
            XElement addedNode = null;
            if (nodeToRemove?.Parent != null || replacementNode != null)
            {
                nodeToRemove?.Remove();
                parentNode.Add(replacementNode);
                addedNode = parentNode;
            }
            return addedNode;
        }

        public static XElement combineXElementList(List<XElement> xElements, String rootNodeXML)
        {
            XElement combined = XElement.Parse(rootNodeXML);
            // Returns null for a null or empty list; otherwise every non-null element is appended
            // to the parsed root in list order.
            if (xElements?.Count > 0)
            {
                foreach (XElement element in xElements)
                {
                    if (element != null)
                    {
                        combined.Add(element);
                    }
                }
            }
            else
            {
                combined = null;
            }
            return combined;
        }
    }
}
