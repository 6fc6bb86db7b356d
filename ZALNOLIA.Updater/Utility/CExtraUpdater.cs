/*
 * Applies edits listed in an XML script to XML files under a base folder. The public entry points
 * settle the base folder and script path and pass both to ApplyExtraUpdate. That method loads the
 * script and walks the children of its update_extra root. For each child it loads the named file,
 * applies one of four XPath-driven edit kinds and saves the file. Each step's failure is caught
 * and logged, so the steps after it still run, and the probing overload deletes the script once it
 * has been applied.
 */
using System;
using System.IO;
using System.Xml;
using ZALNOLIA.Utilities.Logging;

namespace ZALNOLIA.Updater.Utility
{
    public class CExtraUpdater
    {
        /// <summary>
        /// Stores the path in the static CLog.FilePathToLog, which every later CLog call in this
        /// class shares, so set it before running an update.
        /// </summary>
        public static void SetLogLocation(string aLogPath)
        {
            CLog.FilePathToLog = aLogPath;
        }
        /// <summary>
        /// Runs the script against the given base folder with no probing, no catch and no deletion,
        /// so a script that cannot be loaded throws to the caller.
        /// </summary>
        public static void CheckAndRunExtraUpdate(string extraUpdateReferencePath, string updateExtraScriptPath)
        {
            ApplyExtraUpdate(extraUpdateReferencePath, updateExtraScriptPath);
        }

        /// <summary>
        /// The relative folders are appended straight to appPath, so it must end with a separator:
        /// for "C:\X\Bin\" the first probe is "C:\X\Bin\..\Application\". Any exception, including
        /// a missing script, is only logged.
        /// </summary>
        public static void CheckAndRunExtraUpdate(string appPath)
        {
            try
            {
                CLog.WriteDebug("cur mem: " + System.Reflection.Assembly.GetExecutingAssembly().Location);
                CLog.WriteDebug("app path: " + appPath);
                DirectoryInfo aFile = new DirectoryInfo(appPath + @"..\Application\");
                string appPath1 = string.Empty;
                // The first folder found wins. When Application exists, appPath itself becomes the
                // base. When none of the folders exists, appPath1 stays empty and nothing is
                // applied.
                if (aFile.Exists)
                    appPath1 = appPath;
                else if (new DirectoryInfo(appPath + @"..\Client\").Exists)
                    appPath1 = appPath + @"..\Client\";
                else if (new DirectoryInfo(appPath + @"..\ZALNOLIATerminalClient\").Exists)
                    appPath1 = appPath + @"..\ZALNOLIATerminalClient\";

                if (appPath1.Length > 0)
                {
                    CLog.WriteDebug("app path: " + appPath1);
                    string updateExtaScriptPath = appPath1 + "\\UpdateExtra.xml";
                    // When UpdateExtra.xml is absent, the load inside ApplyExtraUpdate throws and
                    // the catch below is reached, so the delete is skipped.
                    ApplyExtraUpdate(appPath1, updateExtaScriptPath);
                    FileInfo amUpdrgeFile = new FileInfo(updateExtaScriptPath);
                    if (amUpdrgeFile.Exists)
                    {
                        // Deleting the script makes it run once only. Steps that failed inside
                        // ApplyExtraUpdate were already logged there and do not stop this delete.
                        amUpdrgeFile.Delete();
                        CLog.WriteDebug("update extra applied.");
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.WriteDebug("checking for update extra file:  " + ex.Message);
            }
        }

        private static void ApplyExtraUpdate(string foundFilePath, string extraXmlFullPath)
        {
            XmlDocument updateExtraXmlDoc = new XmlDocument();
            updateExtraXmlDoc.Load(extraXmlFullPath);

            // If the root is not named update_extra, SelectSingleNode returns null and the loop
            // throws out of the method.
            foreach (XmlNode updateChildNode in updateExtraXmlDoc.SelectSingleNode("update_extra").ChildNodes)
            {
                try
                {
                    string fileName = updateChildNode.Attributes["filename"].Value;
                    string searchXpath = string.Empty;
                    string updateValue = string.Empty;
                    // The file name is concatenated without a separator, so the base path supplies
                    // the trailing one.
                    string confFilePath = foundFilePath + fileName;

                    XmlNode aConfigNode = null;

                    // Each step reloads and saves its target file, so a later step on the same
                    // file sees the changes of earlier ones.
                    XmlDocument adConfigXMLDoc = new XmlDocument();
                    adConfigXMLDoc.Load(confFilePath);

                    // A child with any other name loads the file but neither changes nor saves it.
                    // A comment node has no attributes, so reading filename fails and the catch
                    // logs it.
                    switch (updateChildNode.Name)
                    {
                        case "edit_attr":
                            searchXpath = updateChildNode.Attributes["xpath"].Value;
                            updateValue = updateChildNode.Attributes["w_value"].Value;
                            aConfigNode = adConfigXMLDoc.SelectSingleNode(searchXpath);
                            // An attribute match gets a new value. An element match has its
                            // children replaced by the text. Any other match, or none, leaves the
                            // document as it was but it is still saved.
                            if (aConfigNode is XmlAttribute)
                                aConfigNode.Value = updateValue;
                            else if (aConfigNode is XmlElement)
                                aConfigNode.InnerText = updateValue;
                            adConfigXMLDoc.Save(confFilePath);
                            CLog.WriteDebug("edit_attr " + aConfigNode);
                            break;
                        case "edit":
                            searchXpath = updateChildNode.Attributes["xpath"].Value;
                            string name = updateChildNode.Attributes["name"].Value;
                            updateValue = updateChildNode.Attributes["w_value"].Value;

                            aConfigNode = adConfigXMLDoc.SelectSingleNode(searchXpath);
                            // A name such as "@timeout" adds the attribute "timeout". Appending an
                            // attribute whose name is already present replaces the existing one.
                            if (name.StartsWith("@"))
                            {
                                var attr_name = name.Substring(1, name.Length - 1);
                                var newAttr = adConfigXMLDoc.CreateAttribute(attr_name);
                                aConfigNode.Attributes.Append(newAttr);
                                aConfigNode.Attributes[attr_name].Value = updateValue;
                            }
                            else
                            {
                                // Otherwise a new child element is appended on every run, with no
                                // check for duplicates. For name "add" and w_value "5" without
                                // type_name, the result is <add value="5"/>.
                                bool isInnerText = false;
                                var type_name_attribute = updateChildNode.Attributes["type_name"];
                                if ((type_name_attribute != null) && (type_name_attribute.Value == "inner_text"))
                                {
                                    isInnerText = true;
                                }
                                XmlElement newEl = adConfigXMLDoc.CreateElement(name);
                                if (isInnerText)
                                {
                                    newEl.InnerText = updateValue;
                                }
                                else
                                {
                                    var newAttr = adConfigXMLDoc.CreateAttribute("value");
                                    newEl.Attributes.Append(newAttr);
                                    newEl.Attributes["value"].Value = updateValue;
                                }
                                // If the XPath matched nothing, aConfigNode is null here, the step
                                // throws and the file is not saved.
                                aConfigNode.AppendChild(newEl);
                            }
                            adConfigXMLDoc.Save(confFilePath);
                            CLog.WriteDebug("edit " + aConfigNode);
                            break;
                        case "edit_el":
                            searchXpath = updateChildNode.Attributes["xpath"].Value;
                            name = updateChildNode.Attributes["name"].Value;
                            updateValue = updateChildNode.Attributes["w_value"].Value;

                            var parentNode = adConfigXMLDoc.SelectSingleNode(searchXpath);
                            // Finds or creates a note child keyed by its type attribute. For name
                            // "color" the query is ./note[@type='color'].
                            XmlElement newElInParent = (XmlElement)parentNode.SelectSingleNode("./note[@type='" + name + "']");

                            // A new note gets empty type and value attributes, so both paths end
                            // with the same two assignments below.
                            if (newElInParent == null)
                            {
                                newElInParent = adConfigXMLDoc.CreateElement("note");
                                parentNode.AppendChild(newElInParent);

                                XmlAttribute typeAttr = adConfigXMLDoc.CreateAttribute("type");
                                newElInParent.Attributes.Append(typeAttr);

                                XmlAttribute newValueAttr = adConfigXMLDoc.CreateAttribute("value");
                                newElInParent.Attributes.Append(newValueAttr);
                            }

                            newElInParent.Attributes["type"].Value = name;
                            newElInParent.Attributes["value"].Value = updateValue;
                            adConfigXMLDoc.Save(confFilePath);
                            CLog.WriteDebug("edit " + parentNode);
                            break;
                        case "delete":
                            searchXpath = updateChildNode.Attributes["xpath"].Value;

                            aConfigNode = adConfigXMLDoc.SelectSingleNode(searchXpath);
                            // An attribute is removed from its owner element, and any other node
                            // from its parent. No match throws before the save.
                            if (aConfigNode is XmlAttribute)
                            {
                                XmlAttribute attr = (XmlAttribute)aConfigNode;
                                attr.OwnerElement.Attributes.Remove(attr);
                            }
                            else
                                aConfigNode.ParentNode.RemoveChild(aConfigNode);
                            adConfigXMLDoc.Save(confFilePath);
                            CLog.WriteDebug("delete " + aConfigNode);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged, and the loop moves on to the next step.
                    CLog.WriteDebug("ApplyExtraUpdate:  " + ex.Message);
                }
            }

        }
    }
}
