using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.IO.Compression;
using SecureClientCore.Utility;
using AlvoNo;
using SecureClientCore.CommandLineArgs;
using ICSharpCode.SharpZipLib.Zip;
using HtmlAgilityPack;
using Easy.MessageHub;

namespace SecureClientCore.Local
{
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        /// <summary>
        /// Copies progress from myNavDoc into myStructureDoc in place: myNavDoc is only read and
        /// myStructureDoc is modified, so the caller must save or reuse myStructureDoc afterwards.
        /// Section-level values go onto the structure exam whose id matches CurrentSectionId. Then
        /// each direct /surpass/navigation/item writes its state onto the structure exam named by
        /// its exam id and replaces that exam's mappingNumber content with copies of the navigation
        /// mapping and user nodes.
        /// </summary>
        protected virtual void setItemAndResponseData(XmlDocument myNavDoc, XmlDocument myStructureDoc)
        {
            try
            {
                XmlNode navExamConfigurationXPath = null;
                navExamConfigurationXPath = myNavDoc.SelectSingleNode("//surpass/navigation/ExamConfiguration");
                XmlNode navItemResponseXPath = myNavDoc.SelectSingleNode("//surpass/navigation/ItemResponse");
                
                // Both CurrentSectionId and CurrentItemId must be non-empty. CurrentItemId is only
                // checked here and is not otherwise read by this method.
                if (navExamConfigurationXPath == null || string.IsNullOrEmpty(navExamConfigurationXPath.Attributes["CurrentSectionId"].Value) ||
                    string.IsNullOrEmpty(navExamConfigurationXPath.Attributes["CurrentItemId"].Value))
                    throw new CCoreException(EErrorCodes.MISSING_SURPASS_NAVIGATION_XML_DATA);
                // The first structure exam element must exist even when the current section turns
                // out to exist only in the navigation document.
                XmlNode structExamConfigurationFromStructureDoc = myStructureDoc.SelectSingleNode("//surpass/structure/exam");
                if (structExamConfigurationFromStructureDoc == null)
                    throw new CCoreException(EErrorCodes.MISSING_SURPASS_STRUCTURE_XML_CURRENT_SECTION);

                // Optional navigation settings are read as null when absent, and a null value
                // leaves the matching structure value untouched below.
                string examConfigurationNavCurrentSectionValue = navExamConfigurationXPath.Attributes["CurrentSectionId"] != null ? navExamConfigurationXPath.Attributes["CurrentSectionId"].Value : null;
                string examConfigurationNavViewedWelcomeSequence = navExamConfigurationXPath.Attributes["ViewedWelcomeSequence"] != null ? navExamConfigurationXPath.Attributes["ViewedWelcomeSequence"].Value : null;

                string examConfigurationNavRecommendedItemDisplayMinutesValue = navExamConfigurationXPath.Attributes["RecommendedItemDisplayMinutes"] != null ? navExamConfigurationXPath.Attributes["RecommendedItemDisplayMinutes"].Value : null;

                string examConfigurationNavRecommendedItemDisplaySecondsValue = navExamConfigurationXPath.Attributes["RecommendedItemDisplaySeconds"] != null ? navExamConfigurationXPath.Attributes["RecommendedItemDisplaySeconds"].Value : null;

                string navCurrentSectionValue = navExamConfigurationXPath.Attributes["CurrentSectionId"].Value;
                // The latest response time comes from the separate ItemResponse element, not from
                // ExamConfiguration.
                string navItemResponseLatestResponseDateTimeValue = navItemResponseXPath.SelectSingleNode("LatestResponseDateTime") != null ? navItemResponseXPath.SelectSingleNode("LatestResponseDateTime").InnerText : null;

                // A section id of 99999 makes checkCurrentSectionID log a warning and return
                // false, so nothing in the structure document changes, including the per-item loop
                // below.
                if (!checkCurrentSectionID(navCurrentSectionValue))
                {
                    return;
                }

                // The XPath starts with /, so although it is called on the exam node it is
                // evaluated from the document root and finds any structure exam whose id equals
                // the current section id.
                XmlNode structExamConfigurationFromStructureDocWithSectionId = structExamConfigurationFromStructureDoc.SelectSingleNode("/surpass/structure/exam[@id='" + navCurrentSectionValue + "']");
                // When the section is absent from the structure it must at least exist as a
                // navigation exam, or an error is raised. In that case no section-level values are
                // copied, but the item loop still runs.
                if (structExamConfigurationFromStructureDocWithSectionId == null)
                {
                    if (myNavDoc.SelectSingleNode("//surpass/navigation/exam[@id='" + navCurrentSectionValue + "']") == null)
                        throw new CCoreException(EErrorCodes.MISSING_SURPASS_NAVIGATION_XML_CURRENT_SECTION);
                }
                else
                {
                    // Each copied attribute is overwritten when present and appended when not, so
                    // repeated runs update the values rather than duplicating them.
                    if (examConfigurationNavViewedWelcomeSequence != null)
                    {
                        if (structExamConfigurationFromStructureDocWithSectionId.SelectSingleNode("@viewedWelcomeSequence") != null)
                            structExamConfigurationFromStructureDocWithSectionId.Attributes["viewedWelcomeSequence"].Value = examConfigurationNavViewedWelcomeSequence;
                        else
                        {
                            XmlAttribute attribute = myStructureDoc.CreateAttribute("viewedWelcomeSequence");
                            attribute.Value = examConfigurationNavViewedWelcomeSequence;
                            // The attribute is created by myStructureDoc because an attribute can
                            // only be appended to an element of the document that created it.
                            structExamConfigurationFromStructureDocWithSectionId.Attributes.Append(attribute);
                        }
                    }

                    if (examConfigurationNavCurrentSectionValue != null)
                    {
                        if (structExamConfigurationFromStructureDocWithSectionId.SelectSingleNode("@currentSectionId") != null)
                            structExamConfigurationFromStructureDocWithSectionId.Attributes["currentSectionId"].Value = examConfigurationNavCurrentSectionValue;
                        else
                        {
                            XmlAttribute attribute = myStructureDoc.CreateAttribute("currentSectionId");
                            attribute.Value = examConfigurationNavCurrentSectionValue;
                            structExamConfigurationFromStructureDocWithSectionId.Attributes.Append(attribute);
                        }
                    }

                    // Display minutes and seconds are written only into child elements that
                    // already exist, and missing ones are not created. The path selects the first
                    // examConfiguration in the document, which need not be under the current
                    // section's exam.
                    if (examConfigurationNavRecommendedItemDisplayMinutesValue != null)
                    {
                        XmlNode structExamConfigurationRecommendedItemDisplayMinutesChildNode = myStructureDoc.SelectSingleNode("//surpass/structure/exam/examConfiguration/recommendedItemDisplayMinutes");
                        if (structExamConfigurationRecommendedItemDisplayMinutesChildNode != null)
                            structExamConfigurationRecommendedItemDisplayMinutesChildNode.InnerText = examConfigurationNavRecommendedItemDisplayMinutesValue;
                    }

                    if (examConfigurationNavRecommendedItemDisplaySecondsValue != null)
                    {
                        XmlNode structExamConfigurationRecommendedItemDisplaySecondsChildNode = myStructureDoc.SelectSingleNode("//surpass/structure/exam/examConfiguration/recommendedItemDisplaySeconds");
                        if (structExamConfigurationRecommendedItemDisplaySecondsChildNode != null)
                            structExamConfigurationRecommendedItemDisplaySecondsChildNode.InnerText = examConfigurationNavRecommendedItemDisplaySecondsValue;
                    }

                    // Unlike the display times, latestResponseDateTime is created under the first
                    // examConfiguration when it is missing.
                    if (navItemResponseLatestResponseDateTimeValue != null)
                    {
                        XmlNode structExamConfigurationLatestResponseDateTimeValue = myStructureDoc.SelectSingleNode("//surpass/structure/exam/examConfiguration/latestResponseDateTime");

                        if (structExamConfigurationLatestResponseDateTimeValue == null)
                        {
                            // AppendChild returns the appended element, so the variable then
                            // points at the new node inside the document.
                            structExamConfigurationLatestResponseDateTimeValue = myStructureDoc.SelectSingleNode("//surpass/structure/exam/examConfiguration").AppendChild(myStructureDoc.CreateElement("latestResponseDateTime"));
                        }

                        structExamConfigurationLatestResponseDateTimeValue.InnerText = navItemResponseLatestResponseDateTimeValue;
                    }
                }

                // Only item elements that are direct children of /surpass/navigation are visited.
                // For each one, GetItemAttributeData supplies its attribute values through the out
                // parameters.
                XmlNodeList navItemNodeList = myNavDoc.SelectNodes(@"/surpass/navigation/item");
                foreach (XmlElement navItemNode in navItemNodeList)
                {
                    string navItemExamIdAttributeValue;
                    string navItemIdAttributeValue;
                    string navItemIsAskedAttributeValue;
                    string navItemLastResponseAttributeValue;
                    string navItemItemAttemptsAttributeValue;
                    string navItemLoopingEnabledAttributeValue;
                    string navItemTimeSpentInItemAttributeValue;
                    string navItemComponentCountAttributeValue;
                    string navItemResponseComponentCountAttributeValue;
                    string navItemSelectionIndexAttributeValue;

                    GetItemAttributeData(navItemNode, 
                                         out navItemExamIdAttributeValue, 
                                         out navItemIdAttributeValue, 
                                         out navItemIsAskedAttributeValue, 
                                         out navItemLastResponseAttributeValue,
                                         out navItemItemAttemptsAttributeValue,
                                         out navItemLoopingEnabledAttributeValue,
                                         out navItemTimeSpentInItemAttributeValue,
                                         out navItemComponentCountAttributeValue,
                                         out navItemResponseComponentCountAttributeValue,
                                         out navItemSelectionIndexAttributeValue);

                    // Item state is written onto the structure exam element whose id equals the
                    // item's exam id, not onto an item element. When several items share an exam
                    // id, each overwrites what the previous one wrote, so the values of the last
                    // item in document order remain.
                    XmlNode structExamConfigurationFromStructureDocWithSectionIdOfItem = structExamConfigurationFromStructureDoc.SelectSingleNode("//surpass/structure/exam[@id=" + "'" + navItemExamIdAttributeValue + "']");

                    if (structExamConfigurationFromStructureDocWithSectionIdOfItem == null)
                        throw new CCoreException(EErrorCodes.MISSING_SURPASS_STRUCTURE_XML_EXAM_ID_FOR_ANSWER_SECTION);
                    //set required attributes on struc item node
                    XmlNode structExamConfigurationItemIdAttributeValue = null;
                    // The eight attributes from itemId to responseComponentCount all follow one
                    // pattern: an existing attribute is overwritten and a missing one is appended
                    // with the navigation value.
                    structExamConfigurationItemIdAttributeValue = structExamConfigurationFromStructureDocWithSectionIdOfItem.SelectSingleNode("@itemId");
                    if (structExamConfigurationItemIdAttributeValue == null)
                    {
                        XmlAttribute structItemElementItemIdAttribute = myStructureDoc.CreateAttribute("itemId");
                        structItemElementItemIdAttribute.Value = navItemIdAttributeValue;
                        structExamConfigurationFromStructureDocWithSectionIdOfItem.Attributes.Append(structItemElementItemIdAttribute);
                    }
                    else
                        structExamConfigurationItemIdAttributeValue.Value = navItemIdAttributeValue;

                    XmlNode structExamConfigurationLastResponseAttributeValue = null;
                    structExamConfigurationLastResponseAttributeValue = structExamConfigurationFromStructureDocWithSectionIdOfItem.SelectSingleNode("@lastResponse");
                    if (structExamConfigurationLastResponseAttributeValue == null)
                    {
                        XmlAttribute structItemElementLastResponseAttribute = myStructureDoc.CreateAttribute("lastResponse");
                        structItemElementLastResponseAttribute.Value = navItemLastResponseAttributeValue;
                        structExamConfigurationFromStructureDocWithSectionIdOfItem.Attributes.Append(structItemElementLastResponseAttribute);
                    }
                    else
                        structExamConfigurationLastResponseAttributeValue.Value = navItemLastResponseAttributeValue;

                    XmlNode structExamConfigurationItemAttemptsAttributeValue = null;
                    structExamConfigurationItemAttemptsAttributeValue = structExamConfigurationFromStructureDocWithSectionIdOfItem.SelectSingleNode("@itemAttempts");
                    if (structExamConfigurationItemAttemptsAttributeValue == null)
                    {
                        XmlAttribute structItemElementItemAttemptsAttribute = myStructureDoc.CreateAttribute("itemAttempts");
                        structItemElementItemAttemptsAttribute.Value = navItemItemAttemptsAttributeValue;
                        structExamConfigurationFromStructureDocWithSectionIdOfItem.Attributes.Append(structItemElementItemAttemptsAttribute);
                    }
                    else
                        structExamConfigurationItemAttemptsAttributeValue.Value = navItemItemAttemptsAttributeValue;

                    XmlNode structExamConfigurationLoopingEnabledAttributeValue = null;
                    structExamConfigurationLoopingEnabledAttributeValue = structExamConfigurationFromStructureDocWithSectionIdOfItem.SelectSingleNode("@loopingEnabled");
                    if (structExamConfigurationLoopingEnabledAttributeValue == null)
                    {
                        XmlAttribute structItemElementLoopingEnabledAttribute = myStructureDoc.CreateAttribute("loopingEnabled");
                        structItemElementLoopingEnabledAttribute.Value = navItemLoopingEnabledAttributeValue;
                        structExamConfigurationFromStructureDocWithSectionIdOfItem.Attributes.Append(structItemElementLoopingEnabledAttribute);
                    }
                    else
                        structExamConfigurationLoopingEnabledAttributeValue.Value = navItemLoopingEnabledAttributeValue;

                    XmlNode structExamConfigurationTimeSpentInItemAttributeValue = null;
                    structExamConfigurationTimeSpentInItemAttributeValue = structExamConfigurationFromStructureDocWithSectionIdOfItem.SelectSingleNode("@timeSpentInItem");
                    if (structExamConfigurationTimeSpentInItemAttributeValue == null)
                    {
                        XmlAttribute structItemElementTimeSpentInItemAttribute = myStructureDoc.CreateAttribute("timeSpentInItem");
                        structItemElementTimeSpentInItemAttribute.Value = navItemTimeSpentInItemAttributeValue;
                        structExamConfigurationFromStructureDocWithSectionIdOfItem.Attributes.Append(structItemElementTimeSpentInItemAttribute);
                    }
                    else
                        structExamConfigurationTimeSpentInItemAttributeValue.Value = navItemTimeSpentInItemAttributeValue;

                    XmlNode structExamConfigurationCountAttributeValue = null;
                    structExamConfigurationCountAttributeValue = structExamConfigurationFromStructureDocWithSectionIdOfItem.SelectSingleNode("@componentCount");
                    if (structExamConfigurationCountAttributeValue == null)
                    {
                        XmlAttribute structItemElementComponentCountAttribute = myStructureDoc.CreateAttribute("componentCount");
                        structItemElementComponentCountAttribute.Value = navItemComponentCountAttributeValue;
                        structExamConfigurationFromStructureDocWithSectionIdOfItem.Attributes.Append(structItemElementComponentCountAttribute);
                    }
                    else
                        structExamConfigurationCountAttributeValue.Value = navItemComponentCountAttributeValue;

                    XmlNode structExamConfigurationSelectionIndexAttributeValue = null;
                    structExamConfigurationSelectionIndexAttributeValue = structExamConfigurationFromStructureDocWithSectionIdOfItem.SelectSingleNode("@selectionIndex");
                    if (structExamConfigurationSelectionIndexAttributeValue == null)
                    {
                        XmlAttribute structItemElementSelectionIndexAttribute = myStructureDoc.CreateAttribute("selectionIndex");
                        structItemElementSelectionIndexAttribute.Value = navItemSelectionIndexAttributeValue;
                        structExamConfigurationFromStructureDocWithSectionIdOfItem.Attributes.Append(structItemElementSelectionIndexAttribute);
                    }
                    else
                        structExamConfigurationSelectionIndexAttributeValue.Value = navItemSelectionIndexAttributeValue;

                    XmlNode structExamConfigurationResponseCountAttributeValue = null;
                    structExamConfigurationResponseCountAttributeValue = structExamConfigurationFromStructureDocWithSectionIdOfItem.SelectSingleNode("@responseComponentCount");
                    if (structExamConfigurationResponseCountAttributeValue == null)
                    {
                        XmlAttribute structItemElementResponseCountAttribute = myStructureDoc.CreateAttribute("responseComponentCount");
                        structItemElementResponseCountAttribute.Value = navItemResponseComponentCountAttributeValue;
                        structExamConfigurationFromStructureDocWithSectionIdOfItem.Attributes.Append(structItemElementResponseCountAttribute);
                    }
                    else
                        structExamConfigurationResponseCountAttributeValue.Value = navItemResponseComponentCountAttributeValue;

                    // mappingNumber is a child element of the structure exam. When absent it is
                    // created empty and then selected again, so the variable refers to the node
                    // now in the document.
                    XmlNode structItemElementMappingNumberNode = null;
                    structItemElementMappingNumberNode = structExamConfigurationFromStructureDocWithSectionIdOfItem.SelectSingleNode("mappingNumber");

                    if (structItemElementMappingNumberNode == null)
                    {
                        XmlNode structItemElementMappingNumberAttribute = myStructureDoc.CreateNode(XmlNodeType.Element, "mappingNumber", "");
                        structExamConfigurationFromStructureDocWithSectionIdOfItem.AppendChild(structItemElementMappingNumberAttribute);
                        structItemElementMappingNumberNode = structExamConfigurationFromStructureDocWithSectionIdOfItem.SelectSingleNode("mappingNumber");
                    }

                    //fetch item element from navigation
                    XmlNode navItemNodeWithItemId = myNavDoc.SelectSingleNode("//surpass/navigation/exam[@id='" + navItemExamIdAttributeValue + "']/item[@itemId='" + navItemIdAttributeValue + "']");

                    // The item is looked up again under its navigation exam by both exam id and
                    // item id. A missing counterpart there, or one without a mapping child, aborts
                    // the whole restore with an error.
                    if (navItemNodeWithItemId == null)
                        throw new CCoreException(EErrorCodes.MISSING_SURPASS_NAVIGATION_XML_CURRENT_ITEM);

                    XmlNode navItemMappingChildNode = navItemNodeWithItemId.SelectSingleNode("mapping");

                    if (navItemMappingChildNode == null)
                        throw new CCoreException(EErrorCodes.MISSING_SURPASS_NAVIGATION_XML_CURRENT_ITEM);

                    // ImportNode with deep set to true copies the mapping and its whole subtree
                    // into myStructureDoc. A node owned by the navigation document could not be
                    // appended directly.
                    XmlNode navItemMappingNodeCopy = myStructureDoc.ImportNode(navItemMappingChildNode, true);

                    // The user child is optional. Items without one get only the mapping copied.
                    XmlNode navItemResponseChildNode = navItemNodeWithItemId.SelectSingleNode("user");
                    XmlNode navItemResponseChildNodeCopy = null;

                    if (navItemResponseChildNode != null)
                        navItemResponseChildNodeCopy = myStructureDoc.ImportNode(navItemResponseChildNode, true);

                    // RemoveAll clears both the children and any attributes of mappingNumber, so
                    // the old mapping and response are replaced rather than added to.
                    structItemElementMappingNumberNode.RemoveAll();
                    structItemElementMappingNumberNode.AppendChild(navItemMappingNodeCopy);
                    if (navItemResponseChildNodeCopy != null)
                        structItemElementMappingNumberNode.AppendChild(navItemResponseChildNodeCopy);
                }
            }
            catch (XmlException xmlException)
            {
                // Only XmlException is translated here, and CCoreException and other exceptions
                // pass through unchanged.
                m_logger.LogCriticalError(xmlException.Message, "CLocalExam.SetItemAndResponseData", "Invalid navigation or structure XML", 1084);
                throw new CCoreException(xmlException.InnerException, EErrorCodes.INTERNAL_SECURE_CLIENT_ERROR);
            }
        }

        /// <summary>
        /// Used when restoring a branching exam; note the structure document comes first. Values on
        /// the first structure exam become the state of the first navigation exam in myNavDoc,
        /// which is given the structure exam's id and flagged branchingRestored. Navigation data
        /// embedded in myStructureDoc, its navigation/ExamConfiguration and navigation/exam nodes,
        /// is also read. Only myNavDoc is modified.
        /// </summary>
        private void setItemAndResponseDataForBranching(XmlDocument myStructureDoc, XmlDocument myNavDoc)
        {
            try
            {
                XmlNode structExamConfigurationFromStructureDoc = null;

                structExamConfigurationFromStructureDoc = myStructureDoc.SelectSingleNode("//surpass/structure/exam");

                // This ExamConfiguration comes from the structure document's own navigation
                // section, not from myNavDoc.
                XmlNode navExamConfigurationXPath = myStructureDoc.SelectSingleNode("//surpass/navigation/ExamConfiguration");

                // The structure exam must exist with a non-empty id. That id is used both for the
                // checkCurrentSectionID test and as the new id of the navigation exam.
                if (structExamConfigurationFromStructureDoc == null
                    || String.IsNullOrEmpty(structExamConfigurationFromStructureDoc.Attributes[@"id"].Value))
                    throw new CCoreException(EErrorCodes.MISSING_SURPASS_NAVIGATION_XML_DATA);

                string navStructureId = structExamConfigurationFromStructureDoc.Attributes[@"id"].Value;

                string navStructureCurrentSectionIdValue = (structExamConfigurationFromStructureDoc.Attributes[@"currentSectionId"] != null) ? structExamConfigurationFromStructureDoc.Attributes[@"currentSectionId"].Value : null;

                // The structure must hold either a lastResponse attribute on its exam or an
                // embedded navigation exam with the same id.
                if ((structExamConfigurationFromStructureDoc.Attributes[@"lastResponse"] == null) &&
                    (myStructureDoc.SelectSingleNode(@"//surpass/navigation/exam[@id=" + "'" + navStructureId + "'" + "]") == null))
                {
                    throw new CCoreException(EErrorCodes.MISSING_SURPASS_NAVIGATION_XML_DATA);
                }

                // When that embedded navigation exam exists, the response becomes an empty string
                // even if the attribute is present. Example: exam id 'S1' with lastResponse 'abc'
                // gives 'abc' when navigation/exam[@id='S1'] is absent from the structure
                // document, and '' when it is present.
                string examLastRepsonse = (myStructureDoc.SelectSingleNode(@"//surpass/navigation/exam[@id=" + "'" + navStructureId + "'" + "]") != null) ? string.Empty : structExamConfigurationFromStructureDoc.Attributes[@"lastResponse"].Value;
                string examViewedWelcomeSequence = (structExamConfigurationFromStructureDoc.Attributes[@"viewedWelcomeSequence"] != null) ? structExamConfigurationFromStructureDoc.Attributes[@"viewedWelcomeSequence"].Value : null;
                string examRecommendedItemDisplayMinutes = (structExamConfigurationFromStructureDoc.Attributes[@"recommendedItemDisplayMinutes"] != null) ? structExamConfigurationFromStructureDoc.Attributes[@"recommendedItemDisplayMinutes"].Value : null;
                string examRecommendedItemDisplaySeconds = (structExamConfigurationFromStructureDoc.Attributes[@"recommendedItemDisplaySeconds"] != null) ? structExamConfigurationFromStructureDoc.Attributes[@"recommendedItemDisplaySeconds"].Value : null;

                // The latest response time is the text of a latestResponseDateTime child of the
                // embedded ExamConfiguration, or null when that child is absent.
                string latestResponeDateTime = (navExamConfigurationXPath.SelectSingleNode("latestResponseDateTime") != null) ? navExamConfigurationXPath.SelectSingleNode("latestResponseDateTime").InnerText : null;

                // An id of 99999 leaves myNavDoc unchanged.
                if (!checkCurrentSectionID(navStructureId))
                {
                    return;
                }

                // Only the first exam under a navigation element is used, wherever it sits in the
                // navigation document.
                XmlNode navExamConfigurationXPathWithSectionId = myNavDoc.SelectSingleNode(@"//navigation/exam");
                if (navExamConfigurationXPathWithSectionId == null)
                {
                    throw new CCoreException(EErrorCodes.MISSING_SURPASS_STRUCTURE_XML_CURRENT_SECTION);
                }

                // set the sectionId attribute of exam
                if (navExamConfigurationXPathWithSectionId.SelectSingleNode(@"//sectionId") != null)
                    navExamConfigurationXPathWithSectionId.Attributes[@"id"].Value = navStructureId;
                else
                {
                    // The //sectionId test searches the whole document, not just this node.
                    // Whichever branch runs, the first navigation exam ends up with the structure
                    // exam's id, because Append on an attribute collection replaces any existing
                    // attribute of the same name.
                    XmlAttribute attribute = myNavDoc.CreateAttribute("id");
                    attribute.Value = navStructureId;
                    navExamConfigurationXPathWithSectionId.Attributes.Append(attribute);
                }

                // This lookup finds the navigation exam whose id was just set above.
                XmlNode structExamConfigurationFromStructureDocWithSectionId = navExamConfigurationXPathWithSectionId.SelectSingleNode(@"//navigation/exam[@id=" + "'" + navStructureId + "'" + "]");
                if (structExamConfigurationFromStructureDocWithSectionId == null)
                {
                    if (myStructureDoc.SelectSingleNode(@"//surpass/navigation/exam[@id='" + navStructureId + "']") == null)
                        throw new CCoreException(EErrorCodes.MISSING_SURPASS_NAVIGATION_XML_CURRENT_SECTION);
                }
                else
                {
                    // override all navigation node attributes with data from structure node

                    // access attribute of existing node
                    XmlAttribute attribute = structExamConfigurationFromStructureDocWithSectionId.Attributes["branchingRestored"];

                    // branchingRestored is set to "true" on every restore that reaches this point,
                    // and is created if missing.
                    if (attribute != null)
                    {
                        attribute.Value = "true";
                    }
                    else
                    {
                        // The attribute is created by myNavDoc because it is appended to a node of
                        // the navigation document.
                        attribute = myNavDoc.CreateAttribute("branchingRestored");
                        attribute.Value = "true";
                        structExamConfigurationFromStructureDocWithSectionId.Attributes.Append(attribute);
                    }

                    // lastResponse is written unconditionally, so an empty examLastRepsonse clears
                    // any value the navigation exam held.
                    if (structExamConfigurationFromStructureDocWithSectionId.SelectSingleNode("@lastResponse") != null)
                        structExamConfigurationFromStructureDocWithSectionId.Attributes["lastResponse"].Value = examLastRepsonse;
                    else
                    {
                        attribute = myNavDoc.CreateAttribute("lastResponse");
                        attribute.Value = examLastRepsonse;
                        structExamConfigurationFromStructureDocWithSectionId.Attributes.Append(attribute);
                    }

                    // viewedWelcomeSequence and currentSectionId are copied only when the
                    // structure exam carries them.
                    if (examViewedWelcomeSequence != null)
                    {
                        if (structExamConfigurationFromStructureDocWithSectionId.SelectSingleNode("@viewedWelcomeSequence") != null)
                            structExamConfigurationFromStructureDocWithSectionId.Attributes["viewedWelcomeSequence"].Value = examViewedWelcomeSequence;
                        else
                        {
                            attribute = myNavDoc.CreateAttribute("viewedWelcomeSequence");
                            attribute.Value = examViewedWelcomeSequence;
                            structExamConfigurationFromStructureDocWithSectionId.Attributes.Append(attribute);
                        }
                    }

                    if (navStructureCurrentSectionIdValue != null)
                    {
                        if (structExamConfigurationFromStructureDocWithSectionId.SelectSingleNode("@currentSectionId") != null)
                            structExamConfigurationFromStructureDocWithSectionId.Attributes["currentSectionId"].Value = navStructureCurrentSectionIdValue;
                        else
                        {
                            attribute = myNavDoc.CreateAttribute("currentSectionId");
                            attribute.Value = navStructureCurrentSectionIdValue;
                            structExamConfigurationFromStructureDocWithSectionId.Attributes.Append(attribute);
                        }
                    }

                    // latestResponseDateTime goes under the first navigation exam's
                    // ExamConfiguration and is created there when missing.
                    if (latestResponeDateTime != null)
                    {
                        XmlNode structExamConfigurationLatestResponseDateTimeValue = myNavDoc.SelectSingleNode("//surpass/navigation/exam/ExamConfiguration/latestResponseDateTime");

                        if (structExamConfigurationLatestResponseDateTimeValue == null)
                        {
                            structExamConfigurationLatestResponseDateTimeValue = myNavDoc.SelectSingleNode("//surpass/navigation/exam/ExamConfiguration").AppendChild(myNavDoc.CreateElement("latestResponseDateTime"));
                        }

                        structExamConfigurationLatestResponseDateTimeValue.InnerText = latestResponeDateTime;
                    }
                }

                // Display minutes and seconds come from attributes of the structure exam. They are
                // written only into navigation elements that already exist.
                if (examRecommendedItemDisplayMinutes != null)
                {
                    XmlNode navRecommendedItemDisplayMinutesNode = myNavDoc.SelectSingleNode("//surpass/navigation/exam/ExamConfiguration/recommendedItemDisplayMinutes");
                    if (navRecommendedItemDisplayMinutesNode != null)
                        navRecommendedItemDisplayMinutesNode.InnerText = examRecommendedItemDisplayMinutes;
                }

                if (examRecommendedItemDisplaySeconds != null)
                {
                    XmlNode navRecommendedItemDisplaySecondsNode = myNavDoc.SelectSingleNode("//surpass/navigation/exam/ExamConfiguration/recommendedItemDisplaySeconds");
                    if (navRecommendedItemDisplaySecondsNode != null)
                        navRecommendedItemDisplaySecondsNode.InnerText = examRecommendedItemDisplaySeconds;
                }

                // copy the response of the current structure item to its navigation item
                XmlNode structCurrentItemNode = structExamConfigurationFromStructureDoc.SelectSingleNode("currentItem");
                // The current item's response is copied only when the structure has a currentItem
                // with both itemId and lastResponse. The navigation exam must also hold an item
                // with that id that already has a lastResponse attribute. If any of these is
                // missing, nothing is changed.
                if (structCurrentItemNode != null)
                {
                    XmlAttribute structCurrentItemIdAttribute = structCurrentItemNode.Attributes["itemId"];
                    if (structCurrentItemIdAttribute != null)
                    {
                        XmlAttribute structCurrentItemResponseAttribute = structCurrentItemNode.Attributes["lastResponse"];
                        if (structCurrentItemResponseAttribute != null)
                        {
                            XmlNode navSectionNode = myNavDoc.SelectSingleNode("//surpass/navigation/exam");
                            if (navSectionNode != null)
                            {
                                // Example: itemId '42' gives item[@itemId='42'], which matches
                                // only direct item children of the navigation exam.
                                string navItemXPath = string.Format("item[@itemId='{0}']", structCurrentItemIdAttribute.Value);
                                XmlNode navItemNode = navSectionNode.SelectSingleNode(navItemXPath);
                                if (navItemNode != null && navItemNode.Attributes != null)
                                {
                                    XmlAttribute navItemResponseAttribute = navItemNode.Attributes["lastResponse"];
                                    if (navItemResponseAttribute != null)
                                        navItemResponseAttribute.Value = structCurrentItemResponseAttribute.Value;
                                }
                            }
                        }
                    }
                }
            }
            catch (XmlException xmlException)
            {
                // Here the XmlException is reported as MISSING_SURPASS_NAVIGATION_XML_DATA, a
                // different code from the one used by setItemAndResponseData's handler.
                m_logger.LogCriticalError(xmlException.Message, "CLocalExam.SetItemAndResponseDataForBranching", "Invalid navigation or structure XML", 1085);
                throw new CCoreException(xmlException.InnerException, EErrorCodes.MISSING_SURPASS_NAVIGATION_XML_DATA);
            }
        }

        /// <summary>
        /// Returns false only for the exact string "99999", which the log message treats as past
        /// the final section. Any other value, including null or empty, returns true, so callers go
        /// on to repair the section.
        /// </summary>
        protected bool checkCurrentSectionID(string navCurrentSectionValue)
        {
            if (navCurrentSectionValue == @"99999")
            {
                m_logger.LogWarning("CLocalExam.CreateStructureXML(c.1632)", "NoMoreSections", "The final section is completed.  We will not repair a section that doesn't exist.", 1086);
                return false;
            }
            return true;
        }

        public virtual string GetExamScript(BatteryKeycode currentKeycodeParams)
        {
            string examScriptXml = m_data.GetDecryptedStructureXml(m_keycode);

            // This runs before ProcessExamScript and before encryption, so the recoveredItemId
            // attributes are part of what is processed and saved.
            examScriptXml = setCurrentItemForBranching(examScriptXml);

            ProcessExamScript(examScriptXml);

            // This early return skips the intro and outro amendment, the
            // m_SecureClientStructureXMl update and the file write.
            if ((m_commandLineArgs != null) && (m_commandLineArgs.IsHtmlResilence == true))
                return examScriptXml;

            if (currentKeycodeParams != null)
            {
                // The intro and outro are amended only when keycode parameters are supplied, and
                // the string is replaced through ref.
                AmendIntroandOutroInPlaylist(currentKeycodeParams, ref examScriptXml);
            }

            // The plaintext script is kept in memory before encryption replaces examScriptXml.
            this.m_SecureClientStructureXMl = examScriptXml;

            // encrypt the script
            examScriptXml = m_standardEncryption.Encrypt(examScriptXml);
            // save the encryped result
            if (File.Exists(m_helperMethods.GetLocalStoragePath() + m_keycode + ".dat"))
            {
                // The old file is deleted first because the writer below opens in append mode.
                // Without the delete, the new ciphertext would be written after the old content.
                File.Delete(m_helperMethods.GetLocalStoragePath() + m_keycode + ".dat");
            }
            // The file path is the storage path with the keycode and ".dat" appended directly,
            // with no separator inserted.
            StreamWriter outfile = new StreamWriter(m_helperMethods
                                           .GetLocalStoragePath() +
                                       m_keycode + ".dat", true);
            try
            {
                outfile.Write(examScriptXml);
            }
            finally
            {
                // Disposing flushes and closes the writer even when Write throws.
                if (outfile != null)
                    ((IDisposable)outfile).Dispose();
            }

            string filePath = @"file://" +
                                m_helperMethods
                                    .GetLocalStoragePath() +
                                m_keycode + ".dat";
            return filePath;
        }

        /// <summary>
        /// go through all the items in the exam file
        /// skip items that are already recovered
        /// otherwise ask the question picker for the next item and mark it as recovered
        /// update the exam file with modified items
        /// </summary>
        protected string setCurrentItemForBranching(string examScriptXML)
        {
            // The string is parsed into a LINQ to XML tree, changed in place and serialized again
            // at the end.
            var x = XDocument.Parse(examScriptXML);

            // Only the first item of the first section of the first structure exam is examined,
            // and the Element chain expects each of these elements to exist.
            var structureNode = x.Element(@"surpass").Element(@"structure").Element(@"exam").Element(@"section").Element(@"item");
            // A non-empty parentItemId on that first item returns the input string untouched, with
            // no reserialization.
            if (structureNode.GetAttributeValue<string>("parentItemId", "") != "")
                return examScriptXML;

            if (structureNode != null)
            {
                // Descendants yields nested item elements at any depth below the first item, but
                // not that item itself and not its siblings.
                foreach (var childElement in structureNode.Descendants(@"item"))
                {
                    // Only items whose deliverPath is exactly "RANDOM" (case-sensitive) are
                    // considered. examId falls back to 0 when it is missing.
                    if (childElement.GetAttributeValue<string>(@"deliverPath", "") == "RANDOM")
                    {
                        var examId = childElement.GetAttributeValue<int>(@"examId", 0);
                        // An item that already has a recoveredItemId keeps it, so later calls do
                        // not pick new questions for it.
                        if (!string.IsNullOrEmpty(childElement.GetAttributeValue<string>(@"recoveredItemId", null)))
                        {
                            continue;
                        }
                        else
                        {
                            // A question picker adapter is built for the item's exam section and
                            // asked for the next question with an empty first argument and all
                            // candidate responses.
                            var examSection = GetExamSection(examId);
                            var getNextQuestion = m_questionPickerAdapterFactory.QuestionPickerAdapter(examSection);
                            getNextQuestion.GetNextQuestion("", GetAllCandidateResponses());
                            var nextQuestions = (getNextQuestion.NextItems != null) ? getNextQuestion.NextItems.ToList() : null;
                            // When NextItems is null the item is left without recoveredItemId and
                            // will be tried again on the next call.
                            if (nextQuestions != null)
                            {
                                // The first entry of NextItems supplies the recovered item id.
                                childElement.SetAttributeValue(@"recoveredItemId", nextQuestions[0].ItemId);
                            }
                        }
                    }
                }
            }
            // XDocument.ToString reserializes the tree with indentation and without any XML
            // declaration, so the returned text can differ from the input even when no attribute
            // was added.
            examScriptXML = x.ToString();
            return examScriptXML;
        }

    }
}
