/*
 * Moves exam item files between an on-disk folder and a packed byte archive, re-encrypting files
 * on the way. Package encrypts a folder's files in place through EncryptItems, has IStorage pack
 * them, then deletes the folder. Unpackage writes received bytes to an archive file, unpacks it,
 * picks a key, and runs DecryptItems so each file is stored under the algorithm and key the flags
 * select. The item XML is then rebuilt and advanced-encrypted, left as is for module downloads, or
 * rewritten by EncryptXmlDataForFlash into the wrapped form that DecryptXmlDataForFlash reads
 * back. Disk writes go through AttemptStorageActionWithRetryDelay, and IOExceptions are logged and
 * turned into CCoreException codes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using SecureClient.Common;
using SecureClientCore.Data.FileStorage;
using Surpass.Common.Encryption;
using Surpass.Common.Encryption.FenreLia;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Implementation of <see cref="IExamItemPackager" />
    /// Performs operations to manage the Export and Import of items from the Content Server.
    /// </summary>
    /// <seealso cref="IExamItemPackager" />
    internal partial class ExamItemPackager : IExamItemPackager
    {
        public const string Doubleslash = @"\";
        /// <summary>
        /// Regex patterns that CheckHtmlIsValid runs case-insensitively; bytes count as HTML if any
        /// one matches. The last pattern needs &lt;/body&gt; and &lt;/html&gt; on the same line,
        /// because . does not match a newline without RegexOptions.Singleline.
        /// </summary>
        private static readonly string[] HtmlIndicators = new[]
                                                          {
                                                              "<head>", "<body>", @"</body>.*</html>"
                                                          };

        private readonly IStorage Storage;
        private readonly ILogger Logger;
        private readonly StandardEncryption StandardEncryption;
        private readonly Encryption Encryption;
        private readonly IConstants Constants;
        private readonly IEncryptionConstants _encryptionConstants;
        private readonly bool                 ByodEnabled;

        public ExamItemPackager(IStorage storage, ILogger logger, StandardEncryption standardEncryption, Encryption encryption, IConstants constants, IEncryptionConstants encryptionConstants, bool byodEnabled = false)
        {
            // Each row pairs a display name with a dependency; only these five references are
            // checked, and a null one throws before any field is set.
            NotNull(new object[,]
            {
                { "IStorage", storage },
                { "Logger", logger },
                { "StandardEncryption", standardEncryption },
                { "Encryption", encryption },
                { "IConstants", constants }
            });

            Storage = storage;
            Logger = logger;
            StandardEncryption = standardEncryption;
            Encryption = encryption;
            Constants = constants;
            _encryptionConstants = encryptionConstants;
            ByodEnabled = byodEnabled;
        }

        /// <summary>
        /// Walks the rows of a two-column table, column 0 holding a name and column 1 a value, and
        /// throws NullReferenceException carrying the name of the first row whose value is null. An
        /// empty table passes, and a null name in a row with a null value makes ToString throw
        /// instead.
        /// </summary>
        public static void NotNull(object[,] obj) 
        {
			for (var i = 0; i < obj.GetLength(0); i++) 
			{
				var param = obj[i, 1];
				if (param == null) 
				{
					throw new NullReferenceException(obj[i, 0].ToString());
				}
			}
        }

        public byte[] Package(string packageName, int version, string itemXmlPath, string xmlPath, bool needsPackageEncryption, SecureString encryptionKey)
        {
            try
            {
                // Files are rewritten in place before packing, so the archive is built from their
                // encrypted forms; with needsPackageEncryption false, .xml files are packed
                // unchanged.
                EncryptItems(xmlPath, needsPackageEncryption, encryptionKey);

                var packagedBytes = Storage.PackItem(packageName, xmlPath);
                // The working folder is removed once packed, so the caller must keep the returned
                // bytes.
                if (Storage.DirectoryExists(xmlPath))
                {
                    Storage.DeleteDirectory(xmlPath, recursive: true);
                }

                return packagedBytes;
            }
            catch (IOException e)
            {
                // Only IOException triggers this cleanup; UnauthorizedAccessException from a
                // failed retry is not an IOException and propagates with the folders left in
                // place.
                Storage.CleanItemDirectory(itemXmlPath);
                if (Storage.DirectoryExists(xmlPath))
                {
                    Storage.DeleteDirectory(xmlPath, recursive: true);
                }

                // The inner message is appended with no separator.
                var errorMessage = e.Message;
                if (e.InnerException != null)
                {
                    errorMessage += e.InnerException.Message;
                }

                Logger.LogCriticalError($"error packaging {packageName}: {errorMessage}", "ExamItemPackager.cs", "Package", 55);
                throw new CCoreException(EErrorCodes.PackageError);
            }
        }

        [SuppressMessage("Style", "IDE0017:Simplify object initialization", Justification = "ZIP-57")]
        public void Unpackage(string name, int version, byte[] bytes, string itemXmlPath, string packageDestinationPath, bool needsPackageEncryption, bool needsXmlEncryption, bool isItemEncryptedInCache, bool isModuleDownload, SecureString encryptionKey)
        {
            // The archive is written inside the destination folder, named after the item plus the
            // configured extension; the finally block deletes it whatever the outcome.
            var packageArchiveFilepath = $@"{packageDestinationPath}\{name}{Constants.ENCRYPTEDITEMEXTENSION}";

            try
            {
                using (var file = Storage.CreateFile(packageArchiveFilepath))
                {
                    //write the package archive bytes to the physical disk
                    file.Write(bytes, 0, bytes.Length);
                    file.Flush();
                }

                //unpack the archive to its destination
                Storage.UnpackItem(name, packageArchiveFilepath, packageDestinationPath);

                // A {name}.key file in the unpacked package marks it as carrying key data.
                var itemKeyDataPath = Path.Combine(packageDestinationPath, $"{name}.key");

                if (!needsPackageEncryption)
                {
                    var containsKeyData = Storage.FileExists(itemKeyDataPath);

                    // Without package encryption, the caller's key is kept only when one was
                    // passed and the key file exists; otherwise the standard key from the
                    // constants, wrapped as a SecureString, replaces it. The log fires only when
                    // the key file exists but no key was passed.
                    if (encryptionKey == null || !containsKeyData)
                    {
                        if (containsKeyData)
                        {
                            Logger.LogCriticalError(@"Failed to unpack items - the package does not come with key data: " + name, "ExamItemPackager.cs", "Unpackage", 761);
                        }
                        
                        encryptionKey = new DpApiEncryption().ToSecureString(_encryptionConstants.GetStandardEncryptionKey());
                    }
                }

                //remove package archive from disk
                if (Storage.FileExists(packageArchiveFilepath))
                {
                    // The archive is deleted before decryption so it is not among the files
                    // DecryptItems reads from the folder.
                    Storage.DeleteFile(packageArchiveFilepath);
                }

                //decrypt every file within the package
                DecryptItems(packageDestinationPath, needsPackageEncryption, needsXmlEncryption, isModuleDownload, encryptionKey);

                var unencryptedItemXmlPath = $@"{packageDestinationPath}\{name}ItemContent.xml";

                //regenerate Item xml from the item path if content server doesn't send item data within HTTP response
                if (isItemEncryptedInCache)
                {
                    // The item XML is rebuilt by GetEncryptedItemXmlFromFileSystem, encoded as
                    // UTF-16, advanced-encrypted with the fixed key from the constants and written
                    // as {name}ItemContent.xml, replacing whatever DecryptItems left there; the
                    // method then returns without the rewrite below.
                    var myReturnFileContents = GetEncryptedItemXmlFromFileSystem(name, version, packageDestinationPath, needsPackageEncryption, encryptionKey);

                    byte[] itemXmlBytes;

                    //re-encrypt Xml bytes into advanced encrypted bytes
                    itemXmlBytes = Encoding.Unicode.GetBytes(myReturnFileContents);
                    var encryptedByteArray = AdvancedEncryption.Encrypt(itemXmlBytes, _encryptionConstants.GetAdvancedEncryptionKey());
                    AttemptStorageActionWithRetryDelay(() => Storage.WriteAllBytes(unencryptedItemXmlPath, encryptedByteArray), 100, $"Failed to save {unencryptedItemXmlPath}");
                    return;
                }

                // Module downloads keep the files exactly as DecryptItems wrote them.
                if (isModuleDownload)
                {
                    return;
                }

                var fileContents = Storage.ReadAllText(unencryptedItemXmlPath);
                // Text holding neither '<items' nor '<pag' is taken to be still advanced-encrypted
                // with the fixed key, so it is decrypted and decoded as UTF-16; text holding
                // '<pages>', for example, is treated as plain and skipped.
                var fileContentsIndicatesXmlUnencryption = !fileContents.Contains(@"<items");
                var fileContentsIndicatesXmlPageUnencryption = !fileContents.Contains(@"<pag");

                if (fileContentsIndicatesXmlUnencryption && fileContentsIndicatesXmlPageUnencryption)
                {
                    var encryptedBytes = AdvancedEncryption.Decrypt(Storage.ReadAllBytes(unencryptedItemXmlPath), _encryptionConstants.GetAdvancedEncryptionKey());
                    fileContents = new string(Encoding.Unicode.GetChars(encryptedBytes));

                    //log that item was standard encrypted
                    Logger.LogDebugEvent("An item was found with standard xml encryption while packaging", "ExamItemPackager.cs", "Unpackage", 100);
                }

                // Content without a '<page>' element is rewritten into the wrapped form
                // DecryptXmlDataForFlash reads; content with one stays as reached above.
                if (!fileContents.Contains("<page>"))
                {
                    EncryptXmlDataForFlash(fileContents, unencryptedItemXmlPath);
                }
            }
            catch (IOException ioe)
            {
                // Clears the item directory and the whole destination folder so no half-unpacked
                // item remains; the finally block still checks for the archive.
                Storage.CleanItemDirectory(itemXmlPath);
                if (Storage.DirectoryExists(packageDestinationPath))
                {
                    Storage.DeleteDirectory(packageDestinationPath, recursive: true);
                }

                var errorMessage = ioe.Message;
                if (ioe.InnerException != null)
                {
                    errorMessage += ioe.InnerException.Message;
                }

                Logger.LogCriticalError(string.Format("For exam item '{0}', Error caught in Unpackage method while trying to write file to disk. Message: '{1}'", name, errorMessage), "ExamItemPackager.cs", "Unpackage", 762);
                throw new CCoreException(EErrorCodes.UnpackageError);
            }
            finally
            {
                if (Storage.FileExists(packageArchiveFilepath))
                {
                    Storage.DeleteFile(packageArchiveFilepath);
                }
            }
        }

        /// <summary>
        /// Reads an item XML file in either stored form and returns it as XML bytes with any
        /// CManifest child of the root removed.
        /// </summary>
        public byte[] DecryptXmlDataForFlash(string xmlPath)
        {
            try
            {
                var data = this.AttemptStorageActionWithRetryDelay(() => Storage.ReadAllBytes(xmlPath), retryDelayTimeout: 100, $"Unable to read {xmlPath} during decryption");

                const string keyword = "<SurpassEnc2>";
                var          encrypted      = default(bool);
                var          decryptedXmlData          = string.Empty;
                
                // The first 13 bytes, read as ASCII, must equal the keyword exactly; a file
                // shorter than the keyword, or with a byte-order mark or whitespace before it,
                // goes to the advanced branch.
                if (data.Length >= keyword.Length)
                {
                    if (string.CompareOrdinal(new string(Encoding.ASCII.GetChars(data, 0, keyword.Length)), keyword) == 0)
                    {
                        encrypted = true;
                    }
                }

                if (encrypted)
                {
                    // This is the form EncryptXmlDataForFlash writes: the standard-encrypted XML
                    // is the text of CManifest, so that text is decrypted to get the real XML.
                    decryptedXmlData = new string(Encoding.ASCII.GetChars(data));

                    var x = new XmlDocument();
                    x.LoadXml(decryptedXmlData);
                    var temp = x.SelectSingleNode("//CManifest");

                    decryptedXmlData = StandardEncryption.Decrypt(temp.InnerText);
                }
                else
                {
                    // Anything else is taken as advanced-encrypted with the fixed key and decoded
                    // as UTF-16, the form Unpackage writes for cached items.
                    var decryptedBytes = AdvancedEncryption.Decrypt(data, _encryptionConstants.GetAdvancedEncryptionKey());
                    decryptedXmlData = new string(Encoding.Unicode.GetChars(decryptedBytes));
                }

                var doc = new XmlDocument();
                doc.LoadXml(decryptedXmlData);
                var node = doc.SelectSingleNode("/*/CManifest");
                if (node != null)
                {
                    node.ParentNode?.RemoveChild(node);
                }

                var ms = new MemoryStream();
                doc.Save(ms);

                // The stream length passes through a string to int; a document over int.MaxValue
                // bytes makes int.Parse throw, which the catch below turns into XmlDecryptError.
                var myReturnBytes = new byte[int.Parse(ms.Length.ToString(CultureInfo.InvariantCulture))];
                ms.Position = 0;
                ms.Read(myReturnBytes, 0, myReturnBytes.Length);
                return myReturnBytes;
            }
            catch (Exception e)
            {
                // Every failure, including wrapped data with no CManifest (a null node), is logged
                // and reported as XmlDecryptError.
                Logger.LogCriticalError(e.ToString(), "ExamItemPackager.cs", "DecryptXmlDataForFlash", 303);
                throw new CCoreException(EErrorCodes.XmlDecryptError);
            }
        }

        /// <summary>
        /// Reads the file at itemXmlPath with one retry on access denial, decrypts the bytes into
        /// the ref argument and returns true; failures surface as exceptions, never as false.
        /// </summary>
        internal bool DecryptSingleItemFileToByteArray(string filename, int version, string itemXmlPath, ref byte[] bytes, bool needsXmlEncryption, SecureString encryptionKey)
        {
            bytes = AttemptStorageActionWithRetryDelay(() => Storage.ReadAllBytes(itemXmlPath), 100, $"Failed to read {itemXmlPath} while decrypting item.");
            DecryptItemByteArray(ref bytes, needsXmlEncryption, encryptionKey);
            return true;
        }

        /// <summary>
        /// The flag picks the algorithm, not whether to decrypt: true uses AdvancedEncryption,
        /// false the injected Encryption. DecryptItems passes needsPackageEncryption here, so there
        /// that flag chooses the algorithm. The SecureString key is turned into a plain string for
        /// the call.
        /// </summary>
        internal void DecryptItemByteArray(ref byte[] bytes, bool needsXmlEncryption, SecureString encryptionKey)
        {
            var key = new DpApiEncryption().ToInsecureString(encryptionKey);
            bytes = needsXmlEncryption ? AdvancedEncryption.Decrypt(bytes, key) : Encryption.Decrypt(bytes, key);
        }

        /// <summary>
        /// Always uses AdvancedEncryption with the caller's key; EncryptItems applies it to each
        /// non-xml file.
        /// </summary>
        internal void EncryptItemByteArray(ref byte[] bytes, SecureString encryptionKey)
        {
            bytes = AdvancedEncryption.Encrypt(bytes, new DpApiEncryption().ToInsecureString(encryptionKey));
        }

        /// <summary>
        /// Uses the fixed advanced key from the constants, the same key DecryptXmlDataForFlash and
        /// Unpackage use for advanced-encrypted item XML.
        /// </summary>
        internal void EncryptItemByteArrayUsingAdvancedEncryption(ref byte[] bytes)
        {
            bytes = AdvancedEncryption.Encrypt(bytes, _encryptionConstants.GetAdvancedEncryptionKey());
        }

        /// <summary>
        /// Deletes the old file before writing the new text, each step retried once after an access
        /// denial, so a failed write leaves no file at all.
        /// </summary>
        protected void EncryptXmlDataForFlash(string fileContents, string xmlPath)
        {
            //delete items xml
            AttemptStorageActionWithRetryDelay(() => Storage.DeleteFileIfExists(xmlPath), retryDelayTimeout: 100, $"Error deleting {xmlPath} in EncryptXmlDataForFlash");

            var myReturnFileSb = new StringBuilder();

            // Content up to MAXIMUM_SIZE_TO_ENCRYPT characters (string length, not bytes) is
            // standard-encrypted and wrapped in the keyword and CManifest elements
            // DecryptXmlDataForFlash detects; longer content is written unencrypted.
            if (fileContents.Length <= Constants.MAXIMUM_SIZE_TO_ENCRYPT)
            {
                myReturnFileSb.Append($"<SurpassEnc2><CManifest>{StandardEncryption.Encrypt(fileContents)}</CManifest></SurpassEnc2>");
            }
            else
            {
                myReturnFileSb.Append(fileContents);
            }

            //save the encrypted one
            AttemptStorageActionWithRetryDelay(() => Storage.WriteAllText(xmlPath, myReturnFileSb.ToString()), retryDelayTimeout: 100, $"Error saving {xmlPath} in EncryptXmlDataForFlash");
        }

        /// <summary>
        /// Iterate through every file, decrypting it with the given encryptionKey (if and only if 
        /// it should be)
        /// </summary>
        /// <param name="xmlPath">Package base directory</param>
        /// <param name="needsPackageEncryption">Whether or not item files need package encryption</param>
        /// <param name="encryptionKey">The encryption key</param>
        protected void DecryptItems(string xmlPath, bool needsPackageEncryption, bool needsXmlEncryption, bool isModuleDownload, SecureString encryptionKey)
        {
            // A failure part-way stops the loop, so earlier files stay rewritten and later ones
            // keep their unpacked state.
            try
            {
                var infoForAllFiles = Storage.GetFiles(xmlPath);

                foreach (var info in infoForAllFiles)
                {
                    // Non-xml files are always processed; .xml files only when needsXmlEncryption
                    // is true, otherwise the item XML keeps its unpacked state.
                    if (info.Extension != ".xml" || needsXmlEncryption)
                    {
                        var fullFilepath = info.FullName;
                        var myBytes = Storage.ReadAllBytes(fullFilepath);
                        // A .page file that IsPage confirms, or an .html file in a package whose
                        // XML declares an HTML item, is rebuilt. IsHtmlPackage runs only for .html
                        // files, once per file, rereading the package XML each time, so its answer
                        // can depend on whether this loop has already rewritten that XML.
                        if ((info.Extension == ".page" && info.IsPage()) || (info.Extension == ".html" && IsHtmlPackage(xmlPath, needsPackageEncryption, encryptionKey)))
                        {
                            // Without package encryption the file is decrypted with Encryption and
                            // the caller's key, then re-encrypted for storage: HTML first under
                            // Encryption with the standard key, then each such file under
                            // AdvancedEncryption with the fixed advanced key.
                            if (!needsPackageEncryption)
                            {
                                DecryptItemByteArray(ref myBytes, needsPackageEncryption, encryptionKey);
                                if (info.Extension == ".html")
                                {
                                    myBytes = Encryption.Encrypt(myBytes, _encryptionConstants.GetStandardEncryptionKey());
                                }

                                myBytes = AdvancedEncryption.Encrypt(myBytes, _encryptionConstants.GetAdvancedEncryptionKey());
                            }
                            else if (info.Extension == ".html")
                            {
                                // With package encryption, HTML is decrypted with
                                // AdvancedEncryption and stored plain, while a recognized .page
                                // file is written back unchanged.
                                DecryptItemByteArray(ref myBytes, needsPackageEncryption, encryptionKey);
                            }
                        }
                        else if (info.Extension != ".xml")
                        {
                            // Other non-xml files are decrypted, with the algorithm picked by
                            // needsPackageEncryption.
                            DecryptItemByteArray(ref myBytes, needsPackageEncryption, encryptionKey);
                        }
                        else if (!needsPackageEncryption)
                        {
                            // .xml files reach here only when needsXmlEncryption is true; they are
                            // decrypted with Encryption unless package encryption is on, in which
                            // case they are rewritten as read.
                            DecryptItemByteArray(ref myBytes, needsPackageEncryption, encryptionKey);
                        }

                        // Every file that entered the branch is deleted and rewritten, even when
                        // its bytes did not change.
                        AttemptStorageActionWithRetryDelay(() => Storage.DeleteFileIfExists(fullFilepath), retryDelayTimeout: 100, $"Error deleting {fullFilepath} while decrypting items.");
                        AttemptStorageActionWithRetryDelay(() => Storage.WriteAllBytes(fullFilepath, myBytes), retryDelayTimeout: 100, $"Error saving {fullFilepath} while decrypting items.");
                    }
                }
            }
            catch (IOException e)
            {
                Logger.LogCriticalError(e.ToString(), "ExamItemPackager.cs", "DecryptItems", 765);
                throw new CCoreException(EErrorCodes.XmlDecryptError);
            }
        }

        /// <summary>
        /// Iterate through every file, encrypting it with the given encryptionKey (if and only if 
        /// it should be)
        /// </summary>
        /// <param name="xmlPath">Package base directory</param>
        /// <param name="needsPackageEncryption">Whether or not item files need package encryption</param>
        /// <param name="encryptionKey">The encryption key</param>
        protected void EncryptItems(string xmlPath, bool needsPackageEncryption, SecureString encryptionKey)
        {
            try
            {
                var infoForAllFiles = Storage.GetFiles(xmlPath);
                
                foreach (var info in infoForAllFiles)
                {
                    // Non-xml files are always encrypted with the caller's key; .xml files only
                    // when needsPackageEncryption is true, and then with the fixed advanced key
                    // instead.
                    if (info.Extension != ".xml" || needsPackageEncryption)
                    {
                        var fullFilepath = info.FullName;
                        var bytes = Storage.ReadAllBytes(fullFilepath);
                        if (info.Extension != ".xml")
                        {
                            EncryptItemByteArray(ref bytes, encryptionKey);
                        }
                        else
                        {
                            EncryptItemByteArrayUsingAdvancedEncryption(ref bytes);
                        }

                        AttemptStorageActionWithRetryDelay(() => Storage.DeleteFileIfExists(fullFilepath), retryDelayTimeout: 100, $"Error deleting {fullFilepath} while encrypting item.");
                        AttemptStorageActionWithRetryDelay(() => Storage.WriteAllBytes(fullFilepath, bytes), retryDelayTimeout: 100, $"Error saving {fullFilepath} while encrypting item.");
                    }
                }
            }
            catch (IOException e)
            {
                Logger.LogCriticalError(e.ToString(), "ExamItemPackager.cs", "EncryptItems", 18);
                throw new CCoreException(EErrorCodes.XmlEncryptionError);
            }
        }

        public byte[] DecryptHtml(string htmlPath, SecureString encryptionKey)
        {
            try
            {
                // Read without the retry helper, so an access denial goes straight to the outer
                // catch.
                var bytes = Storage.ReadAllBytes(htmlPath);

                try
                {
                    // First tries AdvancedEncryption with the caller's key; if the result is not
                    // recognizable HTML, that result is decrypted again with AdvancedEncryption
                    // and the fixed advanced key.
                    DecryptItemByteArray(ref bytes, true, encryptionKey);
                    if (!CheckHtmlIsValid(bytes))
                    {
                        DecryptItemByteArray(ref bytes, true, new DpApiEncryption().ToSecureString(_encryptionConstants.GetAdvancedEncryptionKey()));
                    }
                }
                catch (Exception e)
                {
                    // If a step above throws, Encryption with the standard key is applied to the
                    // bytes as they stand: the original file when the first decryption threw, or
                    // its first-pass output when the second threw.
                    Logger.LogException(e, "ExamItemPackager.cs", "DecryptHtml", 656);
                    DecryptItemByteArray(ref bytes, false, new DpApiEncryption().ToSecureString(_encryptionConstants.GetStandardEncryptionKey()));
                }

                // This throw is caught by the outer catch and rethrown as XmlDecryptError, so
                // callers never get bytes that match no HTML marker.
                if (!CheckHtmlIsValid(bytes))
                {
                    throw new Exception("The decrypted html content is not valid.");
                }

                return bytes;
            }
            catch (Exception e)
            {
                Logger.LogCriticalError(e.ToString(), "ExamItemPackager.cs", "DecryptHtml", 663);
                throw new CCoreException(EErrorCodes.XmlDecryptError);
            }
        }

        /// <summary>
        /// Runs the action once and, only on UnauthorizedAccessException, logs, sleeps
        /// retryDelayTimeout milliseconds and runs it one more time; a second failure, or any other
        /// exception on the first try, propagates. UnauthorizedAccessException is not an
        /// IOException, so the IOException handlers in this class do not catch it.
        /// </summary>
        private T AttemptStorageActionWithRetryDelay<T>(Func<T> action, int retryDelayTimeout, string errorMessage)
        {
            var result = default(T);
            try
            {
                result = action();
            }
            catch (UnauthorizedAccessException)
            {
                Logger.LogError(errorMessage, "ExamItemPackager.cs", "AttemptStorageActionWithRetryDelay", 767);
                Thread.Sleep(retryDelayTimeout);
                result = action();
            }

            return result;
        }

        /// <summary>
        /// Same single retry as the generic overload, for actions without a result.
        /// </summary>
        private void AttemptStorageActionWithRetryDelay(Action action, int retryDelayTimeout, string errorMessage)
        {
            try
            {
                action();
            }
            catch (UnauthorizedAccessException)
            {
                Logger.LogError(errorMessage, "ExamItemPackager.cs", "AttemptStorageActionWithRetryDelay", 768);
                Thread.Sleep(retryDelayTimeout);
                action();
            }
        }

        private bool CheckHtmlIsValid(byte[] bytes)
        {
            // Decodes as UTF-8 and builds each Regex anew per call; matching any one marker counts
            // as valid, so text holding only '<body>' passes.
            var decodedString = new string(Encoding.UTF8.GetChars(bytes));
            return HtmlIndicators.Any(indicator => new Regex(indicator, RegexOptions.IgnoreCase).IsMatch(decodedString));
        }

        /// <summary>
        /// Checks if package has any html files within it
        /// </summary>
        private bool IsHtmlPackage(string path, bool itemIsEncrypted, SecureString encryptionKey)
        {
            // Uses File and Directory directly rather than IStorage, taking the first .xml file
            // Directory.GetFiles returns; with no .xml file the null path makes File.ReadAllBytes
            // throw ArgumentNullException, which is not an IOException.
            var fileBytes = File.ReadAllBytes(Directory.GetFiles(path, "*.xml").FirstOrDefault());

            // With package encryption the XML is read again through DecryptXmlDataForFlash,
            // replacing the bytes just read; otherwise those bytes are decrypted with Encryption
            // and the caller's key.
            if (itemIsEncrypted)
            {
                fileBytes = DecryptXmlDataForFlash(Directory.GetFiles(path, "*.xml").FirstOrDefault());
            }
            else
            {
                DecryptItemByteArray(ref fileBytes, false, encryptionKey);
            }

            var xmlFileContents = Encoding.UTF8.GetString(fileBytes, 0, fileBytes.Length);

            // Descendants().Elements() yields every element below the root, so any non-root
            // element whose type attribute is exactly 'HTML' (case-sensitive) makes the package
            // count as HTML.
            var itemAttrValue = XDocument.Parse(GetXmlWithoutDeclaration(xmlFileContents))
                                        .Descendants()
                                        .Elements()
                                        .Where(x => (string)x.Attribute("type") == "HTML")
                                        .FirstOrDefault();

            return itemAttrValue != null;
        }

        /// <summary>
        /// Removes the prologue of an xml string
        /// </summary>
        private string GetXmlWithoutDeclaration(string xmlString)
        {
            var firstElement = xmlString.IndexOf("<?xml", StringComparison.Ordinal);
            var lastElement = firstElement < 0 ? -1 : xmlString.IndexOf("?>", firstElement, StringComparison.Ordinal);

            return lastElement < 0 ? xmlString : xmlString.Substring(lastElement + 2);
        }
	}
}
