/*
 * Builds localized alias terms (messages, months, errors, permissions and question types) by
 * layering XML alias files for a language, and serves them as XML or as single lookups. Each
 * request resolves shared and client base paths (package, delivery or central) and prefers
 * language-suffixed files. It then builds a cache key from language, mode, delivery-style path and
 * delta path. updateTermsForLanguage reuses the cached CAliasTerms unless a source file changed
 * after the entry's CreationDate, and only then calls getAliasTerms. Files are parsed under
 * m_languageLock because the CLanguage set by buildLanguage supplies the numeral type used while
 * parsing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using Aliasing.LIB.Utilities;

namespace Aliasing.LIB
{
    using System.Collections.Concurrent;

    using Aliasing.LIB.AliasTerms;
    using Aliasing.LIB.AliasTerms.Collections;
    using Aliasing.LIB.AliasTerms.Model;
    using Aliasing.Utilities;

    public class CAliasingManager : IAliasingManager
    {
        /// <summary>
        /// Created lazily by the Instance getter; the setter lets callers install any
        /// IAliasingManager in its place.
        /// </summary>
        private static IAliasingManager m_Instance = null;

        /// <summary>
        /// Language picked by the latest buildLanguage call; its numeralType is handed to
        /// SetAliasing, so it must be set before alias files are parsed.
        /// </summary>
        private CLanguage m_language = null;
        /// <summary>
        /// Base paths in this and the following fields are completed by getFilePathForLanguage,
        /// which appends an optional _code suffix and the .xml extension.
        /// </summary>
        private string m_sharedPath;
        private string m_clientPath;
        private string m_sharedDeliveryPath;
        private string m_clientDeliveryPath;

        private string m_LanguageXml;

        private string m_packageSharedPath;
        private string m_packageClientPath;

        /// <summary>
        /// Holds built terms under the composite key from updateTermsForLanguage; an entry is
        /// replaced only when a source file is newer than its CreationDate.
        /// </summary>
        private ConcurrentDictionary<string, CAliasTerms> m_CachedTerms;

        /// <summary>
        /// Replaced with a fresh manager on every buildLanguage call where LanguageXml is set.
        /// </summary>
        private CLanguageManager m_LanguageManager;

        /// <summary>
        /// Guards m_LanguageManager and m_language. getAliasTerms holds it across file parsing so
        /// no other thread can switch the language between buildLanguage and SetAliasing; the
        /// nested lock taken inside buildLanguage is allowed because C# locks are re-entrant.
        /// </summary>
        private readonly object m_languageLock = new object();

        /// <summary>
        /// Receives each newly built CAliasTerms; callers read results from m_CachedTerms by key
        /// instead.
        /// </summary>
        private CAliasTerms m_serialisableAliasTerms;

        private CAliasingManager()
        {
            // A ConcurrentDictionary lets cache reads and writes happen outside the language lock.
            this.m_CachedTerms = new ConcurrentDictionary<string, CAliasTerms>();
        }

        public string DefaultLanguageCode
        {
            get
            {
                // If LanguageXml is empty, buildLanguage changes nothing and the manager from an
                // earlier call, if any, answers.
                this.buildLanguage();
                return this.m_LanguageManager.DefaultLanguageCode;
            }
        }

        public static IAliasingManager Instance
        {
            get
            {
                // The instance is created on first read unless a caller assigned one beforehand.
                if (m_Instance == null)
                {
                    m_Instance = new CAliasingManager();
                }
                return m_Instance;
            }
            set { m_Instance = value; }
        }

        public string SharedPath
        {
            get { return this.m_sharedPath; }
            set { this.m_sharedPath = value; }
        }

        public string SharedDeliveryPath
        {
            get { return this.m_sharedDeliveryPath; }
            set { this.m_sharedDeliveryPath = value; }
        }

        /// <summary>
        /// SharedPathForPackage.
        /// </summary>
        public string SharedPathForPackage
        {
            get { return this.m_packageSharedPath; }
            set { this.m_packageSharedPath = value; }
        }

        public string ClientPath
        {
            get { return this.m_clientPath; }
            set { this.m_clientPath = value; }
        }

        public string ClientDeliveryPath
        {
            get { return this.m_clientDeliveryPath; }
            set { this.m_clientDeliveryPath = value; }
        }

        /// <summary>
        /// ClientPathForPackage.
        /// </summary>
        public string ClientPathForPackage
        {
            get { return this.m_packageClientPath; }
            set { this.m_packageClientPath = value; }
        }

        
        /// <summary>
        /// Gets or sets the language XML.
        /// </summary>
        /// <value>
        /// The language XML.
        /// </value>
        public string LanguageXml
        {
            get { return this.m_LanguageXml; }
            set { this.m_LanguageXml = value; }
        }

        private string getSharedPath(string languageCode, bool forPackage, bool delivery)
        {
            // Package paths win over delivery paths, so forPackage=true with delivery=true still
            // resolves to the package files.
            if (forPackage)
            {
                return getFilePathForLanguage(this.m_packageSharedPath, languageCode);
            }
            else if (delivery)
            {
                return getFilePathForLanguage(this.m_sharedDeliveryPath, languageCode);
            }
            else
            {
                return getFilePathForLanguage(this.m_sharedPath, languageCode);
            }
        }

        private string getClientPath(string languageCode, bool forPackage, bool delivery)
        {
            if (forPackage)
            {
                return getFilePathForLanguage(this.m_packageClientPath, languageCode);
            }
            else if (delivery)
            {
                return getFilePathForLanguage(this.m_clientDeliveryPath, languageCode);
            }
            else
            {
                return getFilePathForLanguage(this.m_clientPath, languageCode);
            }
        }

        private static string getDeliveryStylePath(string deliveryStylePath, string languageCode)
        {
            return getFilePathForLanguage(deliveryStylePath, languageCode);
        }

        /// <summary>
        /// Gets the file path for language.
        /// </summary>
        /// <param name="basicPath">The basic path.</param>
        /// <param name="languageCode">The language code.</param>
        /// <returns>If the file for the language code is not found it will just use the basic file path</returns>
        private static string getFilePathForLanguage(string basicPath, string languageCode)
        {
            // The suffixed file must exist on disk: for basicPath "C:\alias\shared" and code "fr",
            // "C:\alias\shared_fr.xml" is returned if present, otherwise "C:\alias\shared.xml"; an
            // empty code always gives the unsuffixed file.
            if (!string.IsNullOrEmpty(languageCode) && System.IO.File.Exists(string.Format(CultureInfo.InvariantCulture, "{0}_{1}.xml", basicPath, languageCode)))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}_{1}.xml", basicPath, languageCode);
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}.xml", basicPath);
        }

        /// <summary>
        /// Builds a new CLanguageManager each call, so its parsed language collection is never
        /// reused across calls. m_language is cleared when no code is given, so base files use no
        /// language-specific numeral type.
        /// </summary>
        private void buildLanguage(string languageCode = "")
        {
            lock (this.m_languageLock)
            {
                if (!string.IsNullOrEmpty(this.m_LanguageXml))
                {
                    this.m_LanguageManager = new CLanguageManager(this.m_LanguageXml);
                    // Without a code, m_language is null and alias files parse with an empty
                    // numeral type.
                    this.m_language = string.IsNullOrEmpty(languageCode) ? null : this.m_LanguageManager.GetLanguageFromCode(languageCode);
                }
            }
        }

        private static Dictionary<string, CMessage> buildAliasMessages(CAliasing sharedAliasing, CAliasing clientAliasing, CAliasing deliveryStyleAliasing, CAliasing deltaAliasing)
        {
            // Keywords are merged again in each build method, so every category gets placeholders
            // replaced from the same four layers.
            var keywords = synchroniseKeywords(sharedAliasing, clientAliasing, deliveryStyleAliasing, deltaAliasing);
            var messages = synchroniseMessages(sharedAliasing, clientAliasing, deliveryStyleAliasing, deltaAliasing);
            return replaceKeywordsFromMessages(keywords, messages);
        }

        private static Dictionary<string, CPermission> buildAliasPermissions(CAliasing sharedAliasing, CAliasing clientAliasing, CAliasing deliveryStyleAliasing, CAliasing deltaAliasing)
        {
            var keywords = synchroniseKeywords(sharedAliasing, clientAliasing, deliveryStyleAliasing, deltaAliasing);
            var permissions = synchronisePermissions(sharedAliasing, clientAliasing, deliveryStyleAliasing, deltaAliasing);
            return replaceKeywordsFromPermissions(keywords, permissions);
        }

        private static Dictionary<string, CError> buildAliasErrors(CAliasing sharedAliasing, CAliasing clientAliasing, CAliasing deliveryStyleAliasing, CAliasing deltaAliasing)
        {
            var keywords = synchroniseKeywords(sharedAliasing, clientAliasing, deliveryStyleAliasing, deltaAliasing);
            var errors = synchroniseErrors(sharedAliasing, clientAliasing, deliveryStyleAliasing, deltaAliasing);
            return replaceKeywordsFromErrors(keywords, errors);
        }

        private static Dictionary<string, CQuestionType> synchroniseQuestionTypes(CAliasing sharedAliasing, CAliasing clientAliasing, CAliasing deliveryStyleAliasing, CAliasing deltaAliasing)
        {
            // The delivery-style and delta layers are optional; passing null here makes
            // synchroniseData skip them.
            return synchroniseData(sharedAliasing.QuestionTypes, clientAliasing.QuestionTypes, deliveryStyleAliasing != null ? deliveryStyleAliasing.QuestionTypes : null, deltaAliasing != null ? deltaAliasing.QuestionTypes : null);
        }

        private static Dictionary<string, CKeyword> synchroniseKeywords(CAliasing sharedAliasing, CAliasing clientAliasing, CAliasing deliveryStyleAliasing, CAliasing deltaAliasing)
        {
            return synchroniseData(sharedAliasing.Keywords, clientAliasing.Keywords, deliveryStyleAliasing != null ? deliveryStyleAliasing.Keywords : null, deltaAliasing != null ? deltaAliasing.Keywords : null);
        }

        private static Dictionary<string, CError> synchroniseErrors(CAliasing sharedAliasing, CAliasing clientAliasing, CAliasing deliveryStyleAliasing, CAliasing deltaAliasing)
        {
            return synchroniseData(sharedAliasing.Errors, clientAliasing.Errors, deliveryStyleAliasing != null ? deliveryStyleAliasing.Errors : null, deltaAliasing != null ? deltaAliasing.Errors : null);
        }

        private static Dictionary<string, CMonth> synchroniseMonths(CAliasing sharedAliasing, CAliasing clientAliasing, CAliasing deliveryStyleAliasing, CAliasing deltaAliasing)
        {
            return synchroniseData(sharedAliasing.Months, clientAliasing.Months, deliveryStyleAliasing != null ? deliveryStyleAliasing.Months : null, deltaAliasing != null ? deltaAliasing.Months : null);
        }

        private static Dictionary<string, CPermission> synchronisePermissions(CAliasing sharedAliasing, CAliasing clientAliasing, CAliasing deliveryStyleAliasing, CAliasing deltaAliasing)
        {
            return synchroniseData(sharedAliasing.Permissions, clientAliasing.Permissions, deliveryStyleAliasing != null ? deliveryStyleAliasing.Permissions : null, deltaAliasing != null ? deltaAliasing.Permissions : null);
        }

        private static Dictionary<string, CMessage> synchroniseMessages(CAliasing sharedAliasing, CAliasing clientAliasing, CAliasing deliveryStyleAliasing, CAliasing deltaAliasing)
        {
            return synchroniseData(sharedAliasing.Messages, clientAliasing.Messages, deliveryStyleAliasing != null ? deliveryStyleAliasing.Messages : null, deltaAliasing != null ? deltaAliasing.Messages : null);
        }

        private static Dictionary<string, T> synchroniseData<T>(Dictionary<string, T> sharedAliasingData, Dictionary<string, T> clientAliasingData, Dictionary<string, T> deliveryStyleAliasingData, Dictionary<string, T> deltaAliasingData)
        {
            // Layers merge in a fixed order: shared with client first, then delivery style, then
            // delta, each passed as the second argument against the running result. Null shared or
            // client dictionaries are swapped for empty ones so a layer without data still merges.
            var retData = CUtilityMethods.CompareAndSynchroniseDictionary(sharedAliasingData ?? new Dictionary<string, T>(), clientAliasingData ?? new Dictionary<string, T>());
            if (deliveryStyleAliasingData != null)
            {
                retData = CUtilityMethods.CompareAndSynchroniseDictionary(retData, deliveryStyleAliasingData);
            }

            if (deltaAliasingData != null)
            {
                retData = CUtilityMethods.CompareAndSynchroniseDictionary(retData, deltaAliasingData);
            }

            return retData;
        }

        private static Dictionary<string, CMessage> replaceKeywordsFromMessages(Dictionary<string, CKeyword> keywords, Dictionary<string, CMessage> messages)
        {
            // Every merged message receives the full merged keyword map; months and question types
            // never go through this step.
            foreach (var message in messages.Values)
            {
                message.SetKeywords(keywords);
            }
            return messages;
        }

        private static Dictionary<string, CPermission> replaceKeywordsFromPermissions(Dictionary<string, CKeyword> keywords, Dictionary<string, CPermission> permissions)
        {
            // Permissions and errors below get the same keyword map, looked up through their keys
            // rather than their values.
            foreach (var permission in permissions.Keys)
            {
                permissions[permission].SetKeywords(keywords);
            }
            return permissions;
        }

        private static Dictionary<string, CError> replaceKeywordsFromErrors(Dictionary<string, CKeyword> keywords, Dictionary<string, CError> errors)
        {
            foreach (var error in errors.Keys)
            {
                errors[error].SetKeywords(keywords);
            }
            return errors;
        }

        private static bool CheckIfFileExists(string path)
        {
            // new Uri needs an absolute path or URI; for a non-file URI such as http the result is
            // true without any check that the resource exists.
            return !string.IsNullOrEmpty(path) && (new Uri(path).IsFile ? System.IO.File.Exists(path) : true);
        }

        /// <summary>
        /// Creates the alias object from file.
        /// </summary>
        /// <param name="filePath">Path to Aliasing XML definition file.</param>
        /// <returns></returns>
        private CAliasing createAliasObjectFromFile(string filePath)
        {
            var aliasing = new CAliasing();
            // When the file is missing, the result is a new CAliasing on which SetAliasing is
            // never called.
            if (System.IO.File.Exists(filePath))
            {
                var doc = new XmlDocument();
                doc.Load(filePath);
                var numeralType = string.Empty;
                // Base files loaded without a language, and any files when the code matched no
                // language, use an empty numeral type.
                if (this.m_language != null)
                {
                    numeralType = this.m_language.numeralType;
                }

                aliasing.SetAliasing(doc, numeralType, true);
            }
            return aliasing;
        }

        private CAliasing createAliasObjectFromAliasingDeltaFile(string lang, string filePath)
        {
            var aliasing = new CAliasing();
            // The delta layer needs a language code and a path that passes CheckIfFileExists;
            // otherwise this layer is an unparsed CAliasing.
            if (!string.IsNullOrEmpty(lang) && CheckIfFileExists(filePath))
            {
                var doc = new XmlDocument();
                doc.Load(filePath);
                // The delta file is matched on its code attribute: for lang "fr" the query is
                // //languages/language[@code="fr"].
                var xpath = string.Format(CultureInfo.InvariantCulture, "//languages/language[@code=\"{0}\"]", lang);
                var results = doc.SelectNodes(xpath);
                if (results != null && results.Count > 0)
                {
                    // Only the first matching language is used. Its InnerXml is loaded as a
                    // document of its own, so it must contain exactly one root element or LoadXml
                    // throws.
                    var firstNode = results[0];
                    var tempdoc = new XmlDocument();
                    tempdoc.LoadXml(firstNode.InnerXml);
                    aliasing.SetAliasing(tempdoc, this.m_language != null ? this.m_language.numeralType : string.Empty, true);
                }
            }
            return aliasing;
        }
        
        private CAliasTerms getAliasTerms(string languageCode, string sharedPath, string clientPath, string deliveryStylePath, bool includeDelivery, string aliasingDeltaPath)
        {
            CAliasing sharedAliasing;
            CAliasing clientAliasing;
            CAliasing deliveryStyleAliasing = null;
            CAliasing alasingDeltaAliasing;
            // Setting the language and parsing every layer happen under one lock, so all four
            // layers share the same numeral type.
            lock (this.m_languageLock)
            {
                buildLanguage(languageCode);

                sharedAliasing = createAliasObjectFromFile(sharedPath);
                clientAliasing = createAliasObjectFromFile(clientPath);
                if (includeDelivery)
                {
                    deliveryStyleAliasing = createAliasObjectFromFile(deliveryStylePath);
                }
                alasingDeltaAliasing = this.createAliasObjectFromAliasingDeltaFile(languageCode, aliasingDeltaPath);
            }

            var aliasTerms = new CAliasTerms();

            // Merging runs after the lock is released; it only works on the parsed objects and
            // does not touch shared fields.
            var serverMessages = buildAliasMessages(sharedAliasing, clientAliasing, deliveryStyleAliasing, alasingDeltaAliasing);
            var serverMonths = synchroniseMonths(sharedAliasing, clientAliasing, deliveryStyleAliasing, alasingDeltaAliasing);
            var serverErrors = buildAliasErrors(sharedAliasing, clientAliasing, deliveryStyleAliasing, alasingDeltaAliasing);
            var serverPermissions = buildAliasPermissions(sharedAliasing, clientAliasing, deliveryStyleAliasing, alasingDeltaAliasing);
            var serverQuestionTypes = synchroniseQuestionTypes(sharedAliasing, clientAliasing, deliveryStyleAliasing, alasingDeltaAliasing);
            // Keys of each merged dictionary are dropped here; CAliasTerms receives the values in
            // turn.
            foreach (var message in serverMessages)
            {
                aliasTerms.AddMessage(message.Value);
            }

            foreach (var month in serverMonths)
            {
                aliasTerms.AddMonth(month.Value);
            }

            foreach (var error in serverErrors)
            {
                aliasTerms.AddError(error.Value);
            }

            foreach (var permission in serverPermissions)
            {
                aliasTerms.AddPermission(permission.Value);
            }

            foreach (var questionType in serverQuestionTypes)
            {
                aliasTerms.AddQuestionType(questionType.Value);
            }

            return aliasTerms;
        }

        private void AddToCache(string key, CAliasTerms serialisableAliasTerms)
        {
            // TryAdd keeps an entry another thread stored first under the same key; this call's
            // build is then discarded.
            m_CachedTerms.TryAdd(key, serialisableAliasTerms);
        }

        private void UpdateCache(string key, CAliasTerms serialisableAliasTerms)
        {
            // The indexer overwrites any existing entry, so a rebuilt map replaces the stale one.
            m_CachedTerms[key] = serialisableAliasTerms;
        }

        private CAliasTerms getTerms(string languageCode, bool delivery, string examDeliveryStylePath, bool forPackage, string aliasingDeltaPath)
        {
            var key = string.Empty;
            // updateTermsForLanguage guarantees that an entry exists for the key it returns, so
            // the indexer read below finds it.
            updateTermsForLanguage(languageCode, delivery, examDeliveryStylePath, forPackage, aliasingDeltaPath, out key);
            return m_CachedTerms[key];
        }

        private void updateTermsForLanguage(string languageCode, bool delivery, string examDeliveryStylePath, bool forPackage, string aliasingDeltaPath, out string key)
        {
            // Paths are resolved before the key so that the same paths drive both the freshness
            // checks and any rebuild.
            var shared = getSharedPath(languageCode, forPackage, delivery);
            var client = getClientPath(languageCode, forPackage, delivery);
            var deliveryStylePath = string.Empty;
            var checkingDeliveryPath = false;
            var checkingAliasingDeltaPath = false;
            // A delivery style takes part only in delivery mode with a non-empty path; otherwise
            // it is left out of the build, the checks and the key.
            if (delivery && !string.IsNullOrEmpty(examDeliveryStylePath))
            {
                checkingDeliveryPath = true;
                deliveryStylePath = getDeliveryStylePath(examDeliveryStylePath, languageCode);
            }
            // The forPackage suffix is added for both central and delivery keys, since
            // getSharedPath picks the package files in either case.
            key = string.Format(CultureInfo.InvariantCulture, "central_{0}", languageCode);
            // Example: "fr", delivery, style path "C:\styles\exam", forPackage and delta "d.xml"
            // give "deliveryStyle_fr_C:\styles\exam_package_d.xml". The key holds the unresolved
            // style path, not the file chosen for the language.
            if (delivery)
            {
                key = string.Format(CultureInfo.InvariantCulture, "delivery_{0}", languageCode);
                if (checkingDeliveryPath)
                {
                    key = string.Format(CultureInfo.InvariantCulture, "deliveryStyle_{0}_{1}", languageCode, examDeliveryStylePath);
                }
            }
            if (forPackage)
            {
                key += "_package";
            }
            // The delta path is appended as given, so two different strings for the same file
            // produce separate cache entries.
            if (!string.IsNullOrEmpty(aliasingDeltaPath))
            {
                key = string.Format(CultureInfo.InvariantCulture, "{0}_{1}", key, aliasingDeltaPath);
                checkingAliasingDeltaPath = true;
            }

            if (m_CachedTerms.ContainsKey(key))
            {
                //The map has been loaded

                //Get the term
                var map = m_CachedTerms[key];

                //Get the date that the serialisable aliasterms was saved
                //Check if the files it was created from have been last modified since the term as created
                //only regenerate them if they have changed
                var fileModified = FileUtils.IsFileModified(shared, map.CreationDate);
                // Because of short-circuiting, each later check runs only while no earlier source
                // has changed.
                fileModified = fileModified || FileUtils.IsFileModified(client, map.CreationDate);
                if (!fileModified && checkingDeliveryPath)
                {
                    fileModified = FileUtils.IsFileModified(deliveryStylePath, map.CreationDate);
                }
                if (!fileModified && checkingAliasingDeltaPath)
                {
                    fileModified = FileUtils.IsFileModified(aliasingDeltaPath, map.CreationDate);
                }
                if (fileModified)
                {
                    // Any changed source forces all layers to be re-read, not only the one that
                    // changed.
                    this.m_serialisableAliasTerms = getAliasTerms(languageCode, shared, client, deliveryStylePath, checkingDeliveryPath, aliasingDeltaPath);

                    //Update the cache with the new map.
                    this.UpdateCache(key, this.m_serialisableAliasTerms);
                }
            }
            else
            {
                // The first request for a key always builds the terms.
                this.m_serialisableAliasTerms = getAliasTerms(languageCode, shared, client, deliveryStylePath, checkingDeliveryPath, aliasingDeltaPath);

                //Add the map to the cache 
                this.AddToCache(key, this.m_serialisableAliasTerms);
            }
        }

        public string GetAliasTermsAsXmlString(string languageCode, bool delivery)
        {
            return GetAliasTermsAsXmlString(languageCode, delivery, string.Empty);
        }

        public string GetAvailableLanguagesInXmlString()
        {
            this.buildLanguage();
            return this.m_LanguageManager.GetAvailableLanguagesInXmlString();
        }

        public string GetAliasTermsAsXmlString(string languageCode, bool delivery, string examDeliveryStylePath)
        {
            return GetAliasTermsAsXmlString(languageCode, delivery, examDeliveryStylePath, false);
        }

        public string GetAliasTermsAsXmlString(string languageCode, bool delivery, string examDeliveryStylePath, bool forPackage)
        {
            return GetAliasTermsAsXmlString(languageCode, delivery, examDeliveryStylePath, forPackage, null);
        }

        public string GetAliasTermsAsXmlString(string languageCode, bool delivery, string examDeliveryStylePath, bool forPackage, string aliasingDeltaPath)
        {
            string key;

            var testerMode = false;
            // The code "testlocalization" serves English terms with their text garbled, so
            // untranslated strings are easy to spot.
            if (languageCode == "testlocalization")
            {
                languageCode = "en";
                testerMode = true;
            }

            // Validation runs after the tester remap. An empty code skips validation and selects
            // the unsuffixed base files.
            if ((!string.IsNullOrEmpty(languageCode)) && (!this.isValidLanguageCode(languageCode)))
            {
                throw new ArgumentException("Invalid language code value", "languageCode");
            }

            updateTermsForLanguage(languageCode, delivery, examDeliveryStylePath, forPackage, aliasingDeltaPath, out key);
            // The result is taken from the cache by key, so a concurrent rebuild under the same
            // key may be what is serialized.
            var xmlToReturn = CSerializer.SerializeObject(this.m_CachedTerms[key]);

            var xRetDoc = new XmlDocument();
            xRetDoc.LoadXml(xmlToReturn);

            if (testerMode)
            {
                // Script texts and the month, permission, error and question-type entries are
                // garbled; other nodes keep their text.
                var scriptsToGarble = xRetDoc.SelectNodes("//script | //months/month | //permissions/permission | //errors/error | //questiontypes/type");
                if (scriptsToGarble != null)
                    foreach (XmlNode script in scriptsToGarble)
                    {
                        if (!string.IsNullOrEmpty(script.InnerText))
                        {
                            script.InnerText = CEnglishGarbler.Garble(script.InnerText);
                        }
                        else
                        {
                            // Nodes with no text have their name attribute garbled instead, when
                            // they have one.
                            var attName = script.Attributes["name"];
                            if (attName != null)
                            {
                                attName.Value = CEnglishGarbler.Garble(attName.Value);
                            }
                        }
                    }
            }
            // Only the first aliasing element is returned, which drops the serialized document's
            // declaration and any wrapper.
            return xRetDoc.SelectSingleNode("//aliasing").OuterXml;
        }

        public string GetAliasTerm(string languageCode, string aliasName)
        {
            return GetAliasTerm(languageCode, false, string.Empty, aliasName);
        }

        public string GetAliasTerm(string languageCode, bool delivery, string examDeliveryStylePath, string aliasName)
        {
            return GetAliasTerm(languageCode, delivery, examDeliveryStylePath, aliasName, false);
        }

        public string GetAliasTerm(string languageCode, bool delivery, string examDeliveryStylePath, string aliasName, bool forPackage)
        {
            return GetAliasTerm(languageCode, delivery, examDeliveryStylePath, aliasName, forPackage, null);
        }

        public string GetAliasTerm(string languageCode, bool delivery, string examDeliveryStylePath, string aliasName, bool forPackage, string aliasingDeltaPath)
        {
            // The single-term lookups here and below go through getTerms directly and, unlike
            // GetAliasTermsAsXmlString, do no language-code validation or tester remapping.
            return getTerms(languageCode, delivery, examDeliveryStylePath, forPackage, aliasingDeltaPath).Messages.GetMessageByName(aliasName);
        }

        public bool CheckLanguageExists(string languageCode)
        {
            // Rebuilds the language manager from LanguageXml first, as the other language
            // lookups do.
            this.buildLanguage();
            return m_LanguageManager.CheckLanguageExists(languageCode);
        }

        public string GetAliasError(string languageCode, int id)
        {
            return GetAliasError(languageCode, false, string.Empty, id);
        }

        public string GetAliasError(string languageCode, bool delivery, string examDeliveryStylePath, int errorId)
        {
            return GetAliasError(languageCode, delivery, examDeliveryStylePath, errorId, false);
        }

        public string GetAliasError(string languageCode, bool delivery, string examDeliveryStylePath, int errorId, bool forPackage)
        {
            return GetAliasError(languageCode, delivery, examDeliveryStylePath, errorId, forPackage, null);
        }

        public string GetAliasError(string languageCode, bool delivery, string examDeliveryStylePath, int errorId, bool forPackage, string aliasingDeltaPath)
        {
            return getTerms(languageCode, delivery, examDeliveryStylePath, forPackage, aliasingDeltaPath).Errors.GetErrorById(errorId);
        }

        public string GetAliasPermission(string languageCode, int id)
        {
            return GetAliasPermission(languageCode, false, string.Empty, id);
        }

        public string GetAliasPermission(string languageCode, bool delivery, string examDeliveryStylePath, int permissionId)
        {
            return GetAliasPermission(languageCode, delivery, examDeliveryStylePath, permissionId, false);
        }

        public string GetAliasPermission(string languageCode, bool delivery, string examDeliveryStylePath, int permissionId, bool forPackage)
        {
            return GetAliasPermission(languageCode, delivery, examDeliveryStylePath, permissionId, forPackage, null);
        }

        public string GetAliasPermission(string languageCode, bool delivery, string examDeliveryStylePath, int permissionId, bool forPackage, string aliasingDeltaPath)
        {
            return getTerms(languageCode, delivery, examDeliveryStylePath, forPackage, aliasingDeltaPath).Permissions.GetPermissionById(permissionId);
        }

        public string GetPdfStyle(string languageCode, string aliasName)
        {
            return GetPdfStyle(languageCode, false, string.Empty, aliasName);
        }

        public string GetPdfStyle(string languageCode, bool delivery, string examDeliveryStylePath, string aliasName)
        {
            return GetPdfStyle(languageCode, delivery, examDeliveryStylePath, aliasName, false);
        }

        public string GetPdfStyle(string languageCode, bool delivery, string examDeliveryStylePath, string aliasName, bool forPackage)
        {
            return GetPdfStyle(languageCode, delivery, examDeliveryStylePath, aliasName, forPackage, null);
        }

        public string GetPdfStyle(string languageCode, bool delivery, string examDeliveryStylePath, string aliasName, bool forPackage, string aliasingDeltaPath)
        {
            return getTerms(languageCode, delivery, examDeliveryStylePath, forPackage, aliasingDeltaPath).Messages.GetPDFStyleByName(aliasName);
        }

        private bool isValidLanguageCode(string languageCode)
        {
            // The first filter accepts only 2 to 4 ASCII letters in either case; "en" and "ENG"
            // pass, but "en-GB" fails here.
            var regex = new Regex("^[a-z]{2,4}$", RegexOptions.IgnoreCase);
            var regexRes = regex.IsMatch(languageCode);
            if (!regexRes) return false;

            // The candidates are the name attributes of the serialized language list, not the code
            // attributes read from delta files.
            var availableLanguages = GetAvailableLanguagesInXmlString();

            var languagesXml = new XmlDocument();
            languagesXml.LoadXml(availableLanguages);
            var languages = new List<string>();
            var nodes = languagesXml.SelectNodes("//language");

            if (nodes != null)
                foreach (XmlNode language in nodes)
                {
                    if (language.Attributes != null)
                    {
                        var attNameNode = language.Attributes["name"];
                        if (attNameNode != null)
                        {
                            // Both sides are upper-cased, so "FR" matches a language named "fr".
                            languages.Add(attNameNode.Value.ToUpperInvariant());
                        }
                    }
                }

            return languages.Contains(languageCode.ToUpperInvariant());
        }
    }
}
