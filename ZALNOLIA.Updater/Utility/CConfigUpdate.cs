/*
 * Applies an XML update script to an application's XML configuration file. DoConfigUpdate first
 * strips the script-name constant from the script path and, if a file exists at the resulting
 * path, passes it to CExtraUpdater. Then, if the script itself exists, it loads the config and the
 * script and selects four kinds of operation nodes from the script. It applies them to the config
 * document as adds, removes, value changes and key renames, in that order. Each batch method reads
 * attributes from its operation nodes and calls a single-node method that builds an XPath query
 * from CConstants format strings. The config is saved only when at least one operation node was
 * found, and failures surface as CUpdateException.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Xml;
using System.IO;
using ZALNOLIA.Utilities.Logging;

namespace ZALNOLIA.Updater.Utility
{
    public class CConfigUpdate
    {
        string _appConfigPath;
        string _updateScriptPath;
        /// <summary>
        /// Derived in DoConfigUpdate from the script path, checked with File.Exists, then handed to
        /// CExtraUpdater.
        /// </summary>
        string _updateExtraScriptPath;

        string _extraUpdateReferencePath; // if an update file is detected copy the extra scripts to this path

        /// <summary>
        /// The config path is both read by ReadCurrentConfig and overwritten by SaveConfig; nothing
        /// else in the class sets either path.
        /// </summary>
        public CConfigUpdate(string appConfigPath, string configUpdateScriptPath)
        {
            _appConfigPath = appConfigPath;
            _updateScriptPath = configUpdateScriptPath;
        }
        /// <summary>
        /// Leaves both paths null, and no member assigns them later, so only the other constructor
        /// can prepare DoConfigUpdate.
        /// </summary>
        public CConfigUpdate()
        { }

        public string ExtraUpdateReferencePath
        {
            get { return _extraUpdateReferencePath; }
            set { _extraUpdateReferencePath = value; }
        }

        public void DoConfigUpdate()
        {
            try
            {
                CLog.WriteDebug("Current Configuration file: " + _updateScriptPath);
                CLog.WriteDebug("Application configuration file: " + _appConfigPath);

                // Replace removes every occurrence of the script-name constant anywhere in the
                // path, not just a trailing one.
                this._updateExtraScriptPath = this._updateScriptPath.Replace(Configuration.CConstants.CONFIG_UPDATES_SCRIPT_NAME, "");
                CLog.WriteDebug("Update Extra Configuration Changes Path: " + _updateExtraScriptPath);
                CLog.WriteDebug("Update Reference Path (where to copy the extra scripts to): " + ExtraUpdateReferencePath);

                // Extra updates run before the main script and regardless of whether the main
                // script exists.
                if (File.Exists(_updateExtraScriptPath))
                    CExtraUpdater.CheckAndRunExtraUpdate(ExtraUpdateReferencePath, _updateExtraScriptPath);

                if (File.Exists(_updateScriptPath))
                {
                    XmlDocument currentConfig = ReadCurrentConfig();

                    XmlDocument updateConfig = ReadConfigModifierScript();


                    CLog.WriteDebug("Reading config update operations.");
                    // SelectNodes returns an empty list rather than null when nothing matches, so
                    // each batch method and the Count test below accept a script lacking any
                    // operation type.
                    XmlNodeList add = updateConfig.SelectNodes(Configuration.CConstants.OPERATION_ADD);
                    XmlNodeList remove = updateConfig.SelectNodes(Configuration.CConstants.OPERATION_REMOVE);
                    XmlNodeList modify = updateConfig.SelectNodes(Configuration.CConstants.OPERATION_MODIFY);
                    XmlNodeList modifyKeyValue = updateConfig.SelectNodes(Configuration.CConstants.OPERATION_MODIFY_KEY_VALUE);

                    CLog.WriteDebug("Applying config update operations.");

                    // Order matters: nodes added here can be found by the remove and modify
                    // queries that follow, while a key renamed in the last step cannot be matched
                    // under its new value by earlier steps in the same run.
                    AddNodes(add, currentConfig);
                    RemoveNodes(remove, currentConfig);
                    ChangeNodeValues(modify, currentConfig);
                    ChangeNodeKeyValues(modifyKeyValue, currentConfig);

                    CLog.WriteDebug("Completed changing values.  Write to config as needed.");

                    // The test counts operation nodes, not actual changes, so a script whose
                    // operations alter nothing still causes a write.
                    if (add.Count > 0 || remove.Count > 0 || modify.Count > 0 || modifyKeyValue.Count > 0)
                    {
                        SaveConfig(currentConfig);
                        CLog.WriteDebug("End: Checking for Config Updates");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the helpers, including their own CUpdateException, are logged
                // and wrapped again, so the caller sees one CUpdateException with the original as
                // inner exception.
                CLog.WriteError("Failed to update user.config file", ex);
                throw new CUpdateException("Failed to update user.config file", ex);
            }
        }

        /// <summary>
        /// The attribute indexer yields null for a missing attribute, so reading InnerText then
        /// throws; every add node must carry all attributes its branch reads, even if empty. An
        /// empty name attribute selects the three-argument template, otherwise the five-argument
        /// one is used.
        /// </summary>
        void AddNodes(XmlNodeList nodes, XmlDocument document)
        {
            foreach (XmlNode node in nodes)
            {
                string toReplaceWithOld = node.Attributes[Configuration.CConstants.PATH_ATTRIBUTE].InnerText;
                string nodeToAdd = node.Attributes[Configuration.CConstants.NAME_ATTRIBUTE].InnerText == string.Empty
                    ? string.Format(Configuration.CConstants.OPERATION_ADD_NODE, node.Attributes[Configuration.CConstants.VALUE_ATTRIBUTE].InnerText, node.Attributes[Configuration.CConstants.KEY_ATTRIBUTE].InnerText, node.Attributes[Configuration.CConstants.VALUE_NAME_ATTRIBUTE].InnerText)
                    : string.Format(Configuration.CConstants.OPERATION_ADD_NODE_WITH_NAME, node.Attributes[Configuration.CConstants.VALUE_ATTRIBUTE].InnerText, node.Attributes[Configuration.CConstants.NAME_ATTRIBUTE].InnerText, node.Attributes[Configuration.CConstants.NAME_VALUE_ATTRIBUTE].InnerText, node.Attributes[Configuration.CConstants.KEY_ATTRIBUTE].InnerText, node.Attributes[Configuration.CConstants.VALUE_NAME_ATTRIBUTE].InnerText);

                string fullReplacePath = toReplaceWithOld;
                string fullNodeToAdd = nodeToAdd;

                AddNode(fullNodeToAdd, document, fullReplacePath);
            }
        }

        /// <summary>
        /// An empty key-name attribute is passed on and later switches RemoveNode to its keyless
        /// query.
        /// </summary>
        void RemoveNodes(XmlNodeList nodes, XmlDocument document)
        {
            foreach (XmlNode node in nodes)
            {
                string tagName = node.Attributes[Configuration.CConstants.TAG_NAME_ATTRIBUTE].InnerText;
                string keyName = node.Attributes[Configuration.CConstants.KEY_NAME_ATTRIBUTE].InnerText;
                string keyValue = node.Attributes[Configuration.CConstants.KEY_VALUE_ATTRIBUTE].InnerText;
                string path = node.Attributes[Configuration.CConstants.PATH_ATTRIBUTE].InnerText;

                RemoveNode(tagName, keyName, keyValue, path, document);
            }
        }

        /// <summary>
        /// All eight attributes must be present on each modify node, even those a given change does
        /// not use.
        /// </summary>
        void ChangeNodeValues(XmlNodeList nodes, XmlDocument document)
        {
            foreach (XmlNode node in nodes)
            {
                string tagName = node.Attributes[Configuration.CConstants.TAG_NAME_ATTRIBUTE].InnerText;
                string keyName = node.Attributes[Configuration.CConstants.KEY_NAME_ATTRIBUTE].InnerText;
                string keyValue = node.Attributes[Configuration.CConstants.KEY_VALUE_ATTRIBUTE].InnerText;
                string valueName = node.Attributes[Configuration.CConstants.VALUE_NAME_ATTRIBUTE].InnerText;
                string defaultValue = node.Attributes[Configuration.CConstants.VALUE_DEFAULT_ATTRIBUTE].InnerText;
                string newValue = node.Attributes[Configuration.CConstants.VALUE_NEW_ATTRIBUTE].InnerText;
                // The flag is lowered with the invariant culture before comparing, so values like
                // "True" and "TRUE" compare the same as their lowercase form.
                bool forceChange = node.Attributes[Configuration.CConstants.VALUE_FORCE_CHANGE_ATTRIBUTE].InnerText.ToLower(CultureInfo.InvariantCulture) == Configuration.CConstants.TRUE;
                string path = node.Attributes[Configuration.CConstants.PATH_ATTRIBUTE].InnerText;
                
                ChangeNodeValue(tagName, keyName, keyValue, valueName, defaultValue, newValue, forceChange, path, document);
            }
        }

        /// <summary>
        /// Each node names the attribute whose value is renamed, plus its old and new values.
        /// </summary>
        void ChangeNodeKeyValues(XmlNodeList nodes, XmlDocument document)
        {
            foreach (XmlNode node in nodes)
            {
                string tagName = node.Attributes[Configuration.CConstants.TAG_NAME_ATTRIBUTE].InnerText;
                string keyName = node.Attributes[Configuration.CConstants.KEY_NAME_ATTRIBUTE].InnerText;
                string oldKeyNameValue = node.Attributes[Configuration.CConstants.OLD_KEY_NAME_VALUE_ATTRIBUTE].InnerText;
                string newKeyNameValue = node.Attributes[Configuration.CConstants.NEW_KEY_NAME_VALUE_ATTRIBUTE].InnerText;
                string path = node.Attributes[Configuration.CConstants.PATH_ATTRIBUTE].InnerText;
                
                ChangeNodeKeyValue(tagName, keyName, oldKeyNameValue, newKeyNameValue, path, document);
            }
        }

        /// <summary>
        /// Add the given new node to the given document.
        /// </summary>
        /// <param name="addThis">
        /// The full XML-formatted node to be added. This node 
        /// should already be properly formatted with respect to
        /// the node being added to.
        /// 
        /// Example: To patch the following...
        /// <config>
        ///     <thisNodeShouldBeHere/>
        /// </config>
        /// 
        /// ...the following value would be passed...
        /// @"<thisNodeShouldBeHere>
        ///     <heresTheNewNode>
        ///         With a value
        ///     </heresTheNewNode>
        /// </thisNodeShouldBeHere>"
        /// </param>
        /// <param name="toThis">The document to be patched.</param>
        /// <param name="onThisPath">
        /// The node's xpath name "section/group".
        /// Example input: @"configuration/userSettings/ApplicationSettings.Properties.Settings"
        /// </param>
        void AddNode(string addThis, XmlDocument toThis, string onThisPath)
        {
            // The fragment is parsed into its own document and then deep-imported, because
            // XmlNode.AppendChild rejects a node owned by another document. FirstChild is the
            // first node of any kind, so a fragment starting with a declaration or comment would
            // import that node instead of the element. The target path must match an existing
            // node, since SelectSingleNode returns null otherwise.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(addThis);
            XmlNode node = doc.FirstChild; //We need to insert the first element of the doc
            toThis.SelectSingleNode(onThisPath).AppendChild(toThis.ImportNode(node, true));
        }

        void RemoveNode(string tagName, string keyName, string keyValue, string path, XmlDocument document)
        {
            // With a key name, the query matches by tag plus key attribute value; without one, it
            // takes the first element with that tag under the path. Only the first match is
            // removed, so duplicates need one operation each, and no match is silently ignored.
            string search = keyName != string.Empty ? string.Format(Configuration.CConstants.OPERATION_REMOVE_BY_KEY, path, tagName, keyName, keyValue) : string.Format(Configuration.CConstants.OPERATION_REMOVE_WITHOUT_KEY, path, tagName);
            XmlNode deadNode = document.SelectSingleNode(search);

            if (deadNode != null)
                deadNode.ParentNode.RemoveChild(deadNode);
        }

        void ChangeNodeValue(string tagName, string keyName, string keyValue, string valueName, string defaultValue, string newValue, bool forceChange, string path, XmlDocument document)
        {          
            string search = keyName != string.Empty ? string.Format(Configuration.CConstants.OPERATION_MODIFY_NODE, path, tagName, keyName, keyValue) : string.Format(Configuration.CConstants.OPERATION_MODIFY_NODE_WITHOUT_KEY, path, tagName);
            XmlNode node = document.SelectSingleNode(search);

            // Unlike RemoveNode there is no null check, so the node and its value attribute must
            // exist. Without force, the value changes only when it equals the default exactly:
            // with default "10" and new "20", a current "10" becomes "20" but a current "15"
            // stays.
            if (forceChange ? true : node.Attributes[valueName].InnerText == defaultValue)
            {
                node.Attributes[valueName].InnerText = newValue;
            }
        }

        void ChangeNodeKeyValue(string tagName, string keyName, string oldKeyNameValue, string newKeyNameValue, string path, XmlDocument document)
        {
            // keyName serves both in the query and as the attribute rewritten; with key "key", old
            // "A" and new "B", the node whose key is "A" ends with key "B". A missing node throws
            // when its attributes are read.
            string search = string.Format(Configuration.CConstants.OPERATION_MODIFY_KEY_VALUE_NODE, path, tagName, keyName, oldKeyNameValue);
            XmlNode node = document.SelectSingleNode(search);
            node.Attributes[keyName].InnerText = newKeyNameValue;
        }

        XmlDocument ReadCurrentConfig()
        {
            return GetXmlFileFromDisk(_appConfigPath);
        }

        XmlDocument ReadConfigModifierScript()
        {
            return GetXmlFileFromDisk(_updateScriptPath);
        }

        /// <summary>
        /// Checking existence first gives a distinct message for a missing file, while parse or
        /// access errors during Load are wrapped with the original as inner exception.
        /// </summary>
        XmlDocument GetXmlFileFromDisk(string path)
        {
            if (!File.Exists(path))
            {
                throw new CUpdateException("Configuration file does not exist");
            }

            XmlDocument doc = new XmlDocument();

            try
            {
                doc.Load(path);
            }
            catch (Exception ex)
            {
                throw new CUpdateException("Could not open file.", ex);
            }

            return doc;
        }

        void SaveConfig(XmlDocument config)
        {
            try
            {
                // Save overwrites the same file that ReadCurrentConfig loaded.
                config.Save(_appConfigPath);
            }
            catch (Exception ex)
            {
                throw new CUpdateException("Could not save configuration", ex);
            }
        }
    }
}
