/*
 * Copies a candidate's navigation and response state from a navigation XML document into the exam
 * structure XML document, and builds the encrypted exam script that is saved to local storage.
 * setItemAndResponseData writes the current item's state and then every navigated item's state and
 * item mapping onto matching sections. setNavigationData writes the navigation target, prompt,
 * timing, timer and settings values. Both methods stop without changes when the section id is the
 * literal "null", as decided by checkCurrentSectionID, and both turn XmlException into
 * CCoreException. GetExamScript decrypts the stored structure, fills in branching targets through
 * setCurrentItemForBranching, then encrypts the result and writes it to a ".json" file.
 */
using BTLARInformationReporter;
using HtmlAgilityPack;
using LazyCache;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Local.BatteryActionHandlers.ModelConverter.Conversion;
using SecureClientCore.Local.BatteryActionHandlers.QuestionSelection;
using SecureClientCore.Model;
using SecureClientCore.Model.Document;
using SecureClientCore.Model.Http.Model;
using SecureClientCore.Model.Http.Requests;
using SecureClientCore.Model.Html;
using SecureClientCore.Model.ImageDetection;
using SecureClientCore.Model.Question;
using SecureClientCore.Model.TCPResponse;
using SecureClientCore.Security;
using SecureClientCore.Utility;
using Surpass.BusinessLogic.Marking;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.BusinesslogicIR;
using Surpass.Common.Errors;
using Surpass.Common.Extensions;
using Surpass.Common.Model;
using Surpass.Common.Model.RequestResponse;
using Surpass.Common.Utility;
using Surpass.CoreInterface;
using System;
using System.Linq;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Linq;
using TPQ;
using TPQ.Exceptions;
using static System.Net.Mime.MediaTypeNames;
using ItemState = Surpass.Common.Model.ItemState;
using XPathNavigator = System.Xml.XPath.XPathNavigator;
namespace SecureClientCore.Local
{
    public partial class CLocalExam : CLocalExamBase, ILocalExam, IDisposable
    {
        /// <summary>
        /// Mutates myStructureDoc in place from myNavDoc and returns nothing. Missing required
        /// nodes raise CCoreException with a specific error code. Only XmlException is caught and
        /// rewrapped, so those CCoreExceptions reach the caller unchanged.
        /// </summary>
        protected virtual void setItemAndResponseData(XmlDocument myNavDoc, XmlDocument myStructureDoc)
        {
            try
            {
                XmlNode item = null;
                // The first nav_data item is treated as the current item. Its state goes onto its
                // own section before the loop below walks every item.
                item = myNavDoc.SelectSingleNode("//navigation/nav_data/item");
                XmlNode responseDocNode = null;
                responseDocNode = myNavDoc.SelectSingleNode("//navigation/response_data/response_document");
                // The current item must exist and carry a non-empty id and currIdx. Otherwise the
                // navigation document counts as corrupt.
                if ( item == null || String.IsNullOrEmpty(item.Attributes["id"].Value) || String.IsNullOrEmpty(item.Attributes["currIdx"].Value) )
                {
                    throw new CCoreException(EErrorCodes.RESPONSE_STRUCTURE_XML_CORRUPT);
                }
                // Every section lookup below is made relative to this exam element.
                XmlNode section = myStructureDoc.SelectSingleNode("//exam");
                if( section == null )
                {
                    throw new CCoreException(EErrorCodes.RESPONSE_STRUCTURE_FILE_MISSING);
                }
                // Optional attributes become null when absent, so the writes below skip them
                // instead of storing empty values.
                string itemState = item.Attributes["itemState"] != null ? item.Attributes["itemState"].Value : null;
                string currIndex = item.Attributes["currIdx"] != null ? item.Attributes["currIdx"].Value : null;
                string flaggedforreview = item.Attributes["flaggedforreview"] != null ? item.Attributes["flaggedforreview"].Value : null;
                string isvisited = item.Attributes["isvisited"] != null ? item.Attributes["isvisited"].Value : null;
                string currentSectionID = item.Attributes["id"].Value;
                string outputComponent = responseDocNode.SelectSingleNode("./itemdata") != null ? responseDocNode.SelectSingleNode("./itemdata").InnerText : null;
                // A current id of the literal string "null" means navigation has not started yet.
                // The method then returns before any write, including the per-item loop.
                if (!checkCurrentSectionID(currentSectionID)) return;
                XmlNode targetSection = section.SelectSingleNode("./section[@id='" + currentSectionID + "']");
                // A section missing from the structure is allowed only when the navigation
                // document lists it as a nav_data section. In that case no section-level state is
                // written, but the item loop still runs.
                if (targetSection == null)
                {
                    if (myNavDoc.SelectSingleNode("//navigation/nav_data/section[@id='" + currentSectionID + "']") == null)
                    {
                        throw new CCoreException(EErrorCodes.SECTION_NOT_FOUND);
                    }
                }
                else
                {
                    if (itemState != null)
                    {
                        // Updates the attribute if it exists and appends it if not. CR_state below
                        // follows the same pattern.
                        if (targetSection.Attributes["HTML_state"] != null)
                        {
                            targetSection.Attributes["HTML_state"].Value = itemState;
                        }
                        else
                        {
                            XmlAttribute newHTML_attr = myStructureDoc.CreateAttribute("HTML_state");
                            newHTML_attr.Value = itemState;
                            targetSection.Attributes.Append(newHTML_attr);
                        }
                    }
                    if (currIndex != null)
                    {
                        if (targetSection.Attributes["CR_state"] != null)
                        {
                            targetSection.Attributes["CR_state"].Value = currIndex;
                        }
                        else
                        {
                            XmlAttribute newCR_attr = myStructureDoc.CreateAttribute("CR_state");
                            newCR_attr.Value = currIndex;
                            targetSection.Attributes.Append(newCR_attr);
                        }
                    }
                    if (flaggedforreview != null)
                    {
                        // The flag and visited values go to the first matching element anywhere in
                        // the structure, not to this section. They are dropped if no such element
                        // exists.
                        XmlNode nodeflaggedforreview = myStructureDoc.SelectSingleNode("//flaggedforreview");
                        if (nodeflaggedforreview != null)
                        {
                            nodeflaggedforreview.InnerText = flaggedforreview;
                        }
                    }
                    if (isvisited != null)
                    {
                        XmlNode nodeisvisited = myStructureDoc.SelectSingleNode("//isvisited");
                        if (nodeisvisited != null)
                        {
                            nodeisvisited.InnerText = isvisited;
                        }
                    }
                    if (outputComponent != null)
                    {
                        // Unlike the two nodes above, itemdata is created under the root exam
                        // element when missing, so the response text is never lost.
                        XmlNode outputNode = myStructureDoc.SelectSingleNode("//itemdata");
                        if (outputNode == null)
                        {
                            outputNode = myStructureDoc.SelectSingleNode("/exam").AppendChild(myStructureDoc.CreateElement("itemdata"));
                        }
                        outputNode.InnerText = outputComponent;
                    }
                }

                // Walks all nav_data items, including the current one handled above, so its
                // HTML_state and CR_state are written a second time from the item's own
                // attributes.
                foreach (XmlElement xmlItem in myNavDoc.SelectNodes("//navigation/nav_data/item"))
                {
                    string sectionid;
                    string itemid;
                    string itemState2;
                    string index;
                    string goTo2;
                    string time;
                    string presentationType;
                    string navigation;
                    string responseAcceptance;
                    string IsFlagged;
                    string IsVisited;
                    GetItemAttributeData(xmlItem, out sectionid, out itemid, out itemState2, out index, out goTo2, out time, out presentationType, out navigation, out responseAcceptance,out IsFlagged,out IsVisited);
                    // Here a missing section always fails with ITEM_NOT_FOUND. The nav_data
                    // fallback used for the current item does not apply.
                    XmlNode targetItem = section.SelectSingleNode("./section[@id='" + sectionid + "']");
                    if (targetItem == null)
                    {
                        throw new CCoreException(EErrorCodes.ITEM_NOT_FOUND);
                    }
                    XmlNode targetItem_node = null;
                    // Each value below is written as a child element's text when that child
                    // exists, and otherwise as an attribute on the section. Appending an attribute
                    // whose name already exists replaces the old one, so repeated calls overwrite
                    // rather than duplicate.
                    targetItem_node = targetItem.SelectSingleNode("./defaultNavigation");
                    XmlAttribute targetItem_attr;
                    if (targetItem_node == null)
                    {
                        targetItem_attr = myStructureDoc.CreateAttribute("id");
                        targetItem_attr.Value = itemid;
                        targetItem.Attributes.Append(targetItem_attr);
                    }
                    else
                    {
                        targetItem_node.InnerText = itemid;
                    }

                    XmlNode targetItemState_node = null;
                    // When there is no HTML_state child, this overwrites the HTML_state attribute
                    // that may already have been set from itemState for the current section.
                    targetItemState_node = targetItem.SelectSingleNode("./HTML_state");
                    XmlAttribute targetItemState_attr;
                    if (targetItemState_node == null)
                    {
                        targetItemState_attr = myStructureDoc.CreateAttribute("HTML_state");
                        targetItemState_attr.Value = itemState2;
                        targetItem.Attributes.Append(targetItemState_attr);
                    }
                    else
                    {
                        targetItemState_node.InnerText = itemState2;
                    }

                    XmlNode targetItemstatus_node = null;
                    // A status child receives the flag value; without one, the value is stored as
                    // a flaggedforreview attribute.
                    targetItemstatus_node = targetItem.SelectSingleNode("./status");
                    XmlAttribute targetItemstatus_attr;
                    if (targetItemstatus_node == null)
                    {
                        targetItemstatus_attr = myStructureDoc.CreateAttribute("flaggedforreview");
                        targetItemstatus_attr.Value = IsFlagged;
                        targetItem.Attributes.Append(targetItemstatus_attr);
                    }
                    else
                    {
                        targetItemstatus_node.InnerText = IsFlagged;
                    }
                    XmlNode targetItemvisited_node = null;
                    // A visited child receives the visited value; without one, it is stored as an
                    // isvisited attribute.
                    targetItemvisited_node = targetItem.SelectSingleNode("./visited");
                    XmlAttribute targetItemvisited_attr;
                    if (targetItemvisited_node == null)
                    {
                        targetItemvisited_attr = myStructureDoc.CreateAttribute("isvisited");
                        targetItemvisited_attr.Value = IsVisited;
                        targetItem.Attributes.Append(targetItemvisited_attr);
                    }
                    else
                    {
                        targetItemvisited_node.InnerText = IsVisited;
                    }
                    XmlNode targetItemCR_node = null;
                    // A candidate_response child receives the item index; without one, it is
                    // stored as a CR_state attribute.
                    targetItemCR_node = targetItem.SelectSingleNode("./candidate_response");
                    XmlAttribute targetItemCR_attr;
                    if (targetItemCR_node == null)
                    {
                        targetItemCR_attr = myStructureDoc.CreateAttribute("CR_state");
                        targetItemCR_attr.Value = index;
                        targetItem.Attributes.Append(targetItemCR_attr);
                    }
                    else
                    {
                        targetItemCR_node.InnerText = index;
                    }
                    XmlNode reloadCount_node = null;
                    // Counts how often this section's state has been rewritten. The first call
                    // sets it to "0" and each later call adds one, for example "3" becomes "4". A
                    // value that does not parse as an int reads as 0, so "abc" becomes "1".
                    reloadCount_node = targetItem.SelectSingleNode("./@reloadCount");
                    XmlAttribute reloadCount_attr;
                    if (reloadCount_node == null)
                    {
                        reloadCount_attr = myStructureDoc.CreateAttribute("reloadCount");
                        reloadCount_attr.Value = "0";
                        targetItem.Attributes.Append(reloadCount_attr);
                    }
                    else
                    {
                        int currentReloadCount;
                        int.TryParse(reloadCount_node.Value, out currentReloadCount);
                        currentReloadCount = currentReloadCount + 1;
                        reloadCount_node.Value = currentReloadCount.ToString();
                    }
                    // set the item_mapping node
                    XmlNode item_mapping_node = null;
                    item_mapping_node = targetItem.SelectSingleNode("./item_mapping");
                    if (item_mapping_node == null)
                    {
                        // The node is created and then selected again, so item_mapping_node refers
                        // to the element now attached to the section.
                        XmlNode newmap = myStructureDoc.CreateNode(XmlNodeType.Element, "item_mapping", "");
                        targetItem.AppendChild(newmap);
                        item_mapping_node = targetItem.SelectSingleNode("./item_mapping");
                    }

                    // Each navigated section must have a matching review_table section holding an
                    // itemMap. Otherwise mapping fails with ITEMMAP_NOT_FOUND.
                    XmlNode reviewnavtable_itemheader = myNavDoc.SelectSingleNode("//navigation/review_table/section[@id='" + sectionid + "']");

                    if (reviewnavtable_itemheader == null)
                    {
                        throw new CCoreException(EErrorCodes.ITEMMAP_NOT_FOUND);
                    }
                    XmlNode itemidNav_node = reviewnavtable_itemheader.SelectSingleNode("./itemMap");
                    if (itemidNav_node == null)
                    {
                        throw new CCoreException(EErrorCodes.ITEMMAP_NOT_FOUND);
                    }
                    // ImportNode makes deep copies owned by myStructureDoc. A node from myNavDoc
                    // cannot be appended directly to another document.
                    XmlNode cloned_itemidNav_node = myStructureDoc.ImportNode(itemidNav_node, true);
                    XmlNode itemtypeNav_node = reviewnavtable_itemheader.SelectSingleNode("./itemType");
                    XmlNode cloned_itemtypeNav_node = null;
                    if (itemtypeNav_node != null)
                    {
                        cloned_itemtypeNav_node = myStructureDoc.ImportNode(itemtypeNav_node, true);
                    }
                    // RemoveAll drops the old children and attributes, so the mapping is replaced
                    // on every call instead of growing. It ends up holding itemMap and, when
                    // present, itemType.
                    item_mapping_node.RemoveAll();
                    item_mapping_node.AppendChild(cloned_itemidNav_node);
                    if (cloned_itemtypeNav_node != null)
                    {
                        item_mapping_node.AppendChild(cloned_itemtypeNav_node);
                    }
                }
            }
            catch (System.Xml.XmlException xmlException)
            {
                // The XmlException is logged before it is rethrown as
                // RESPONSE_STRUCTURE_XML_CORRUPT.
                m_logger.LogCriticalError(xmlException.Message, "", "CLocalExam.cs", 983);
                // The new exception carries the XmlException's InnerException, not the
                // XmlException itself.
                throw new CCoreException(xmlException.InnerException, EErrorCodes.RESPONSE_STRUCTURE_XML_CORRUPT);
            }
        }
        /// <summary>
        /// Writes navigation state from navDoc's nav_state element onto structureDoc's navigation
        /// element and its target section. The literal "null" section id and the catch block behave
        /// as in setItemAndResponseData.
        /// </summary>
        private void setNavigationData(XmlDocument navDoc, XmlDocument structureDoc)
        {
            XmlNode review_table = default(XmlNode);

            try
            {
                XmlNode item = navDoc.SelectSingleNode("//navigation/nav_state");
                review_table = navDoc.SelectSingleNode("//navigation/review_table");
                // nav_state must exist and name a non-empty targetSectionID.
                if (item == null || String.IsNullOrEmpty(item.Attributes["targetSectionID"].Value))
                {
                    throw new CCoreException(EErrorCodes.SECTION_STRUCTURE_XML_CORRUPT);
                }

                string structureTargetSectionID = item.Attributes["targetSectionID"].Value;
                // The target must be resolvable, either by an explicit targetID or by a nav_data
                // item whose id equals the target section id.
                if (item.Attributes["targetID"] == null && navDoc.SelectSingleNode("//navigation/nav_data/item[@id='" + structureTargetSectionID + "']") == null)
                {
                    throw new CCoreException(EErrorCodes.SECTION_STRUCTURE_XML_CORRUPT);
                }
                // When such an item exists, the target id stored is the literal "null". For
                // example, targetSectionID "S1" with a nav_data item id "S1" stores "null".
                // Without that item, the stored value is the targetID attribute's value.
                string structureTargetID = navDoc.SelectSingleNode("//navigation/nav_data/item[@id='" + structureTargetSectionID + "']") != null
                                ? "null" : item.Attributes["targetID"].Value;

                // The directed value is written to settings_section and carriedOver to
                // settings_user further down.
                string section = item.Attributes["directed"] != null ? item.Attributes["directed"].Value : null;
                string user = item.Attributes["carriedOver"] != null ? item.Attributes["carriedOver"].Value : null;
                string prompt = item.Attributes["promptID"] != null ? item.Attributes["promptID"].Value : null;
                string doneTime = item.Attributes["done_time"] != null ? item.Attributes["done_time"].Value : null;
                // The leading "//" makes this search the whole navigation document, not only
                // review_table.
                string timer = review_table.SelectSingleNode("//ssrt_timer") != null ? review_table.SelectSingleNode("//ssrt_timer").InnerText : null;

                // The id check runs after the parsing above, so malformed input still throws even
                // when navigation has not started.
                if (!checkCurrentSectionID(structureTargetSectionID)) return;

                XmlNode nav_state = structureDoc.SelectSingleNode("//navigation");
                if (nav_state == null)
                {
                    throw new CCoreException(EErrorCodes.RESPONSE_STRUCTURE_FILE_MISSING);
                }

                if (nav_state.Attributes["targetSectionID"] != null)
                {
                    nav_state.Attributes["targetSectionID"].Value = structureTargetSectionID;
                }
                else
                {
                    XmlAttribute newState_attr = structureDoc.CreateAttribute("targetSectionID");
                    newState_attr.Value = structureTargetSectionID;
                    nav_state.Attributes.Append(newState_attr);
                }

                // The leading "//" searches the whole structure document for a section whose
                // targetId equals the target section id.
                XmlNode targetSecNode = nav_state.SelectSingleNode("//section[@targetId='" + structureTargetSectionID + "']");
                if (targetSecNode == null)
                {
                    // A missing section is tolerated only when a nav_data item carries the target
                    // id.
                    if (navDoc.SelectSingleNode("//navigation/nav_data/item[@id='" + structureTargetSectionID + "']") == null)
                    {
                        throw new CCoreException(EErrorCodes.SECTION_NOT_FOUND);
                    }
                }
                else
                {
                    // targetId is reset to "null", so a later call with the same section id will
                    // not find this node through the query above. targetId and targetID are
                    // separate attributes because XML names are case-sensitive.
                    XmlAttribute newItem_attr = targetSecNode.Attributes["targetId"];
                    if (newItem_attr != null)
                    {
                        newItem_attr.Value = "null";
                    }
                    else
                    {
                        newItem_attr = structureDoc.CreateAttribute("targetId");
                        newItem_attr.Value = "null";
                        targetSecNode.Attributes.Append(newItem_attr);
                    }
                    if (targetSecNode.Attributes["targetID"] != null)
                    {
                        targetSecNode.Attributes["targetID"].Value = structureTargetID;
                    }
                    else
                    {
                        XmlAttribute newtargetID_attr = structureDoc.CreateAttribute("targetID");
                        newtargetID_attr.Value = structureTargetID;
                        targetSecNode.Attributes.Append(newtargetID_attr);
                    }

                    if (prompt != null)
                    {
                        if (targetSecNode.Attributes["promptID"] != null)
                        {
                            targetSecNode.Attributes["promptID"].Value = prompt;
                        }
                        else
                        {
                            XmlAttribute newPrompt_attr = structureDoc.CreateAttribute("promptID");
                            newPrompt_attr.Value = prompt;
                            targetSecNode.Attributes.Append(newPrompt_attr);
                        }
                    }

                    if (doneTime != null)
                    {
                        if (targetSecNode.Attributes["done_time"] != null)
                        {
                            targetSecNode.Attributes["done_time"].Value = doneTime;
                        }
                        else
                        {
                            XmlAttribute newDoneTime_attr = structureDoc.CreateAttribute("done_time");
                            newDoneTime_attr.Value = doneTime;
                            targetSecNode.Attributes.Append(newDoneTime_attr);
                        }
                    }

                    if (timer != null)
                    {
                        // The timer element is created under the root exam element when missing.
                        // It is written only when the target section was found.
                        XmlNode nodeTimer = structureDoc.SelectSingleNode("//ssrt_timer");
                        if (nodeTimer == null)
                        {
                            nodeTimer = structureDoc.SelectSingleNode("/exam").AppendChild(structureDoc.CreateElement("ssrt_timer"));
                        }
                        nodeTimer.InnerText = timer;
                    }
                }

                // These settings updates run whether or not the target section was found. They
                // change only elements that already exist.
                if (section != null)
                {
                    XmlNode settings_section = structureDoc.SelectSingleNode("//settings_section");
                    if (settings_section != null)
                    {
                        settings_section.InnerText = section;
                    }
                }

                if (user != null)
                {
                    XmlNode settings_user = structureDoc.SelectSingleNode("//settings_user");
                    if (settings_user != null)
                    {
                        settings_user.InnerText = user;
                    }
                }

                XmlNode review_table_state = null;
                // This looks for a nav_state child nested inside the nav_state element, not for
                // the element itself.
                review_table_state = item.SelectSingleNode("./nav_state");
                if (review_table_state != null && review_table_state.Attributes["targetItemId"] != null && review_table_state.Attributes["targetItemIndex"] != null)
                {
                    XmlNode items_data = structureDoc.SelectSingleNode("/*");
                    if (items_data != null)
                    {
                        // Finds the items_data item whose itemIdNav/idref text equals
                        // targetItemId. Its existing sequence attribute is set to targetItemIndex,
                        // and no sequence is created when absent.
                        XmlNode itemheader = items_data.SelectSingleNode(String.Format("items_data/item/itemIdNav/idref[text()='{0}']/parent::itemIdNav/parent::item", review_table_state.Attributes["targetItemId"].Value));
                        if (itemheader != null && itemheader.Attributes != null)
                        {
                            XmlAttribute sequence = itemheader.Attributes["sequence"];
                            if (sequence != null)
                            {
                                sequence.Value = review_table_state.Attributes["targetItemIndex"].Value;
                            }
                        }
                    }
                }
            }
            catch (System.Xml.XmlException x)
            {
                // The XmlException is logged and then rethrown as SECTION_STRUCTURE_XML_CORRUPT,
                // carrying its InnerException.
                m_logger.LogCriticalError(x.Message, "", "CLocalExam.cs", 984);
                throw new CCoreException(x.InnerException, EErrorCodes.SECTION_STRUCTURE_XML_CORRUPT);
            }
        }

        /// <summary>
        /// Returns false, and logs a warning, only for the exact string "null". Any other value
        /// passes, including empty and null references.
        /// </summary>
        protected bool checkCurrentSectionID(string navCurrentSectionValue)
        {
            if (navCurrentSectionValue == "null")
            {     
                m_logger.LogWarning("Navigation Structure is not initilalized", "", "CLocalExam.cs", 985);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the decrypted, branching-adjusted XML itself when the HTML resilience argument
        /// is set. Otherwise it returns the storage path of the written file, without its ".json"
        /// extension.
        /// </summary>
        public virtual string GetExamScript(BatteryKeycode currentKeycodeParams)
        {
            var scriptContent = m_data.GetDecryptedStructureXml(m_keycode);
            scriptContent = setCurrentItemForBranching(scriptContent);
            // Both preparation steps run before the resilience check, so the plain XML returned
            // there already includes them.
            setAllowCloseWithoutSubmitFlag(scriptContent);
            if(m_commandLineArgs!=null && m_commandLineArgs.IsHtmlResilence)
            {
                return scriptContent;
            }
            if (currentKeycodeParams != null)
            {
                // Run-time changes from the keycode parameters apply only on the encrypted path
                // and only when parameters are given.
                modifyExamScriptAtRunTime(currentKeycodeParams, ref scriptContent);
            }

            // The plain XML is kept in this field before it is encrypted.
            m_SecureClientStructureXMl = scriptContent;

            scriptContent = m_standardEncryption.Encrypt(scriptContent);
            // Any earlier file is deleted first. The writer below opens in append mode, so
            // leftover content would otherwise stay in front of the new script.
            if (System.IO.File.Exists(m_helperMethods.GetLocalStoragePath() + m_keycode + ".json"))
            {
                System.IO.File.Delete(m_helperMethods.GetLocalStoragePath() + m_keycode + ".json");
            }
            using (System.IO.StreamWriter outputFile = new System.IO.StreamWriter(m_helperMethods.GetLocalStoragePath() + m_keycode + ".json", true))
            {
                outputFile.Write(scriptContent);
            }
            // With a storage path "P" and keycode "K", the file written is "PK.json" and the
            // returned string is "PK".
            return "" + m_helperMethods.GetLocalStoragePath() + m_keycode + @"";
        }

        /// <summary>
        /// Sets an irt_retest attribute on visited radio elements to the first item the question
        /// picker proposes next, then returns the updated XML.
        /// </summary>
        protected string setCurrentItemForBranching(string examScriptXML)
        {
            XDocument xScriptDoc = XDocument.Parse(examScriptXML);
            XElement exam = xScriptDoc.Element("test_structure").Element("format_framework").Element("grid_structure").Element("test_section").Element("exam_section");
            // A missing exam_section_state counts as "default". Any other state returns the input
            // string unchanged and unparsed.
            if (exam.GetAttributeValue("exam_section_state", "default") != "default")
            {
                return examScriptXML;
            }
            if (exam != null)
            {
                foreach (var examelement in exam.Descendants("radio_element"))
                {
                    if (examelement.GetAttributeValue("state", "default") == "visited")
                    {
                        // sectionId falls back to 0 when the attribute is missing.
                        var sectionId = examelement.GetAttributeValue("sectionId", 0);
                        // Elements that already have a non-empty irt_retest keep it, so the picker
                        // is not asked again for them.
                        if (!string.IsNullOrEmpty(examelement.GetAttributeValue("irt_retest", (string)null))) continue;
                        var branchingSection = GetExamSection(sectionId);
                        var nextQuestion = m_questionPickerAdapterFactory.QuestionPickerAdapter(branchingSection);
                        // The picker is called with an empty string and all candidate responses.
                        // The result is read from NextItems afterwards rather than from a return
                        // value.
                        nextQuestion.GetNextQuestion("", GetAllCandidateResponses());
                        var nextItems = nextQuestion.NextItems != null ? nextQuestion.NextItems.ToList() : null;
                        if (nextItems != null && nextItems.Count > 0)
                        {
                            // Only the first proposed item is kept. When NextItems is null or
                            // empty, no attribute is set.
                            examelement.SetAttributeValue("irt_retest", nextItems[0].ItemId);
                        }                      
                    }
                }
            }
            // XDocument.ToString() re-serializes the whole document without an XML declaration,
            // even when no element changed.
            examScriptXML = xScriptDoc.ToString();

            return examScriptXML;
        }
    }
}
