/*
 * Moves exam item content between a packed byte form and an item directory on disk, re-encrypting
 * each file on the way. Package runs the three-argument ValidateItemForRequiredContent to encrypt
 * the files of a decrypted directory in place, has storage pack the directory, then deletes it.
 * Unpackage writes received bytes to a temporary archive, unpacks it, deletes the archive, and
 * runs the five-argument overload to decrypt or re-key the files before finishing the item XML.
 * DecryptXmlDataForFlash and DecryptDataFileForMarking read single files back as plain bytes. File
 * access goes through ExecuteAction, and failures are logged and rethrown as CCoreException with
 * an error code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Autofac;
using Easy.MessageHub;
using SecureClient.Common;
using SecureClientCore.Data.FileStorage;
using Surpass.Common.Encryption;
using Surpass.Common.Encryption.FenreLia;

namespace SecureClientCore.Utility
{
    partial class ExamItemPackager : IExamItemPackager
    {
        /// <summary>
        /// Source of every file read, write, delete, pack and unpack below.
        /// </summary>
        private readonly IStorage Storage;
        private readonly ILogger Logger;
        /// <summary>
        /// Used for string-level encryption: decrypting the ZalnoliaEncryptData node and building
        /// the PackageID element.
        /// </summary>
        private readonly StandardEncryption StandardEncryption;
        /// <summary>
        /// Byte-level cipher chosen by DecryptFileContent when exportFlow is false, and used
        /// directly for standard-key re-encryption of question files.
        /// </summary>
        private readonly Encryption Encryption;
        private readonly IConstants Constants;
        private readonly IEncryptionConstants _encryptionConstants;
        private readonly bool ByodEnabled;
        /// <summary>
        /// Despite its name this holds a single backslash, as the verbatim literal shows; Unpackage
        /// joins paths with it by concatenation.
        /// </summary>
        public const string Doubleslash = @"\";
        /// <summary>
        /// Each entry is compiled as a case-insensitive regex by IsValidityChecksHtml(byte[]); a
        /// match of any one marks the bytes as HTML, so even a bare "href" anywhere in the text
        /// passes.
        /// </summary>
        private static readonly string[] HtmlIndicators =
        {
            "<!DOCTYPE html>",
            "<html",
            "<table",
            "href"
        };


        /// <summary>
        /// Rejects null storage, logger, encryption and constants arguments with a
        /// NullReferenceException whose message is the parameter name; ByodEnabled defaults to
        /// false.
        /// </summary>
        public ExamItemPackager( IStorage Storage, ILogger logger, StandardEncryption standardEncryption, Encryption encryption, IConstants constants, IEncryptionConstants _encryptionConstants, bool ByodEnabled = false )
        {
            if(Storage       == null) throw new NullReferenceException( nameof( Storage ) );
            if(logger        == null) throw new NullReferenceException( nameof( logger ) );
            if(standardEncryption       == null) throw new NullReferenceException( nameof( standardEncryption ) );
            if(encryption    == null) throw new NullReferenceException( nameof( encryption ) );
            if(constants     == null) throw new NullReferenceException( nameof( constants ) );
            this._encryptionConstants = _encryptionConstants;
            this.Logger            = logger;
            this.Encryption        = encryption;
            this.ByodEnabled       = ByodEnabled;
            this.Constants         = constants;
            this.StandardEncryption = standardEncryption;
            this.Storage           = Storage;
        }

        /// <summary>
        /// Expects rows of (name, value); throws on the first row whose value is null, using the
        /// name as message, e.g. { {"path", null} } throws with message "path".
        /// </summary>
        public static void ThrowIfAnyNull( object[,] arguments )
        {
            for( var index = 0; index < arguments.GetLength( 0 ); index++ )
            {
                if( arguments[index, 1] == null )
                    throw new NullReferenceException( arguments[index, 0].ToString() );
            }
        }

        /// <summary>
        /// Encrypts the directory's files before packing so that the packed bytes carry only
        /// encrypted content; the decrypted directory is removed on both the success and the
        /// IO-failure path.
        /// </summary>
        public byte[] Package(string DataZipFilePath, int ExamSessionDatumId, string itemDirPath, string decryptedDirectoryPath, bool RestartExamKeyRequired, System.Security.SecureString insecurepassword)
        {
            try
            {
                // Must run before PackItem because it rewrites each file in place with its
                // encrypted bytes.
                ValidateItemForRequiredContent( decryptedDirectoryPath, RestartExamKeyRequired, insecurepassword );
                var retult = this.Storage.PackItem( DataZipFilePath, decryptedDirectoryPath );

                if( this.Storage.DirectoryExists( decryptedDirectoryPath ) )
                    this.Storage.DeleteDirectory( decryptedDirectoryPath, true );
                return retult;
            }
            catch(IOException ex)
            {
                this.Storage.CleanItemDirectory( itemDirPath );

                if( this.Storage.DirectoryExists( decryptedDirectoryPath ) )
                    this.Storage.DeleteDirectory( decryptedDirectoryPath, true );

                // Inner exception text is appended directly after the outer message, with no
                // separator.
                var message = ex.Message;
                if( ex.InnerException != null )
                    message += ex.InnerException.Message;

                this.Logger.LogCriticalError( string.Format( "An error occurred while packaging '{0}': '{1}'", DataZipFilePath, message ), "Error", "ExamItemPackager" );

                throw new CCoreException( EErrorCodes.NO_NPIPEXISTS_FOR_UPLOAD_EXCEPTION );
            }
        }

        /// <summary>
        /// Order matters: write archive, unpack, delete archive, then validate, so that the
        /// validation loop over the directory never sees the archive itself.
        /// </summary>
        public void Unpackage(string strippedItemIdentifier, int itemSessionId, byte[] bytes, string DataZipFilePath, string itemDirPath, bool RestartExamKeyRequired, bool exporting, bool isWhite, bool isAPISession, System.Security.SecureString insecurepassword )
        {
            // Example: itemDirPath "C:\items\42" and identifier "abc" give "C:\items\42\abc"
            // followed by the encrypted-item extension.
            var FullZalnoliaFilePath = itemDirPath + Doubleslash + strippedItemIdentifier + Constants.ENCRYPTEDITEMEXTENSION;
            try
            {
                // The using block closes the stream before UnpackItem reads the file.
                using( var archive = this.Storage.CreateFile( FullZalnoliaFilePath ) )
                {
                    archive.Write( bytes, 0, bytes.Length );
                    archive.Flush();
                }

                this.Storage.UnpackItem( strippedItemIdentifier, FullZalnoliaFilePath, itemDirPath );

                var timedItemCCXFile = Path.Combine( itemDirPath, strippedItemIdentifier + Constants.CCXFOLDER_EXT );

                // Without a restart key, a missing password or a missing key file means the
                // standard key, wrapped as a SecureString, is used for the decryption step below.
                if( !RestartExamKeyRequired )
                {
                    var exists = this.Storage.FileExists( timedItemCCXFile );

                    if( insecurepassword == null || !exists )
                    {
                        if( exists )
                            this.Logger.LogCriticalError( "Key file Doesn't exist for Item " + strippedItemIdentifier, "ExamItemPackager", "Unpackage" );

                        insecurepassword = new DpApiEncryption().ToSecureString( _encryptionConstants.GetStandardEncryptionKey() );
                    }
                }

                // Removing the archive here keeps it out of the file loop in
                // ValidateItemForRequiredContent, which processes every file in itemDirPath.
                if( this.Storage.FileExists( FullZalnoliaFilePath ) )
                    this.Storage.DeleteFile( FullZalnoliaFilePath );

                ValidateItemForRequiredContent( itemDirPath, RestartExamKeyRequired, exporting, isAPISession, insecurepassword );

                var xmlPath = itemDirPath + Doubleslash + strippedItemIdentifier + ".xml";
                // The page XML is stored as Unicode bytes encrypted with the advanced key,
                // replacing the item XML file; the PackageID step is skipped.
                if( isWhite )
                {
                    var itemXml = this.GetItemXml( strippedItemIdentifier, itemSessionId, itemDirPath, RestartExamKeyRequired, insecurepassword );
                    var decryptedxml = Encoding.Unicode.GetBytes( itemXml );
                    var encryptedBytes = AdvancedEncryption.Encrypt(
                        decryptedxml, _encryptionConstants.GetAdvancedEncryptionKey(), string.Empty );
                    this.ExecuteAction( () => this.Storage.WriteAllBytes( xmlPath, encryptedBytes ), 100, "Not able to save file:" + xmlPath );
                    return;
                }

                if( isAPISession )
                    return;

                // A file with neither marker is treated as advanced-encrypted Unicode; the
                // decrypted text is only passed on, not written back here.
                var xmlContent = this.Storage.ReadAllText( xmlPath );
                if( !xmlContent.Contains( "<ZalnoliaEncrypted>1</ZalnoliaEncrypted>" ) && !xmlContent.Contains( "<ZalnoliaEncrypt" ) )
                {
                    var decryptedxml2 = AdvancedEncryption.Decrypt( this.Storage.ReadAllBytes( xmlPath ), _encryptionConstants.GetAdvancedEncryptionKey() );
                    xmlContent = new string( Encoding.Unicode.GetChars( decryptedxml2 ) );
                    this.Logger.LogDebugEvent( "decrypt and save xml file", "ExamItemPackager", "Unpackage" );
                }

                // Wrapping happens only once: content that already holds a PackageID element is
                // left as it is.
                if( !xmlContent.Contains( "<PackageID>" ) )
                {
                    this.AppendSuppPackageIdToFile( xmlContent, xmlPath );
                }
            }
            catch(IOException ex)
            {
                this.Storage.CleanItemDirectory( DataZipFilePath );
                if( this.Storage.DirectoryExists( itemDirPath ) )
                    this.Storage.DeleteDirectory( itemDirPath, true );

                var message = ex.Message;
                if( ex.InnerException != null )
                    message += ex.InnerException.Message;

                this.Logger.LogCriticalError( string.Format( "An error occurred while unpackaging '{0}': '{1}'", strippedItemIdentifier, message ), "ExamItemPackager", "Unpackage" );
                throw new CCoreException( EErrorCodes.NO_ITEM_TO_UNZIP );
            }
            finally
            {
                // Runs on every exit, including exceptions other than IOException, so the
                // temporary archive does not remain on disk.
                if( this.Storage.FileExists( FullZalnoliaFilePath ) )
                    this.Storage.DeleteFile( FullZalnoliaFilePath );
            }
        }

        /// <summary>
        /// Returns the item XML as saved bytes with the ZalnoliaEncrypted marker removed; any
        /// failure is logged and converted to NO_ITEM_TO_UNZIP.
        /// </summary>
        public byte[] DecryptXmlDataForFlash( string xmlPath )
        {
            string xmlContents;
            try
            {
                var xtr = this.ExecuteAction( () => this.Storage.ReadAllBytes( xmlPath ), 100, "Not able to read(Decryption) data file:" + xmlPath );
                const string xmlFileIndicator = "<?xml version";
                var containsXmlIndic = false;


                // Compares the first 13 bytes, read as ASCII, with the XML declaration; a file
                // shorter than that is treated as advanced-encrypted.
                if( xtr.Length >= xmlFileIndicator.Length )
                    containsXmlIndic = string.CompareOrdinal( new string( Encoding.ASCII.GetChars( xtr, 0, xmlFileIndicator.Length ) ), xmlFileIndicator ) == 0;

                if( containsXmlIndic )
                {
                    // Plain XML case: the real content is the StandardEncryption-decrypted text of
                    // /Content/ZalnoliaEncryptData; if that node is absent, the null access ends
                    // in the catch below.
                    var xmlString = new string( Encoding.ASCII.GetChars( xtr ) );
                    var document = new XmlDocument();
                    document.LoadXml( xmlString );
                    var encryptedData = document.SelectSingleNode( "/Content/ZalnoliaEncryptData" );
                    xmlContents = this.StandardEncryption.Decrypt( encryptedData.InnerText );
                }
                else
                {
                    // Non-XML case: the whole file is advanced-encrypted Unicode text.
                    var result = AdvancedEncryption.Decrypt( xtr, _encryptionConstants.GetAdvancedEncryptionKey() );
                    xmlContents = new string( Encoding.Unicode.GetChars( result ) );
                }
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml( xmlContents );
                // Removing the marker keeps it from reaching the caller.
                var zalnoliaEncrypted = xmlDocument.SelectSingleNode( "/Content/ZalnoliaEncrypted" );
                if( zalnoliaEncrypted != null )
                {
                    if( zalnoliaEncrypted.ParentNode != null )
                        zalnoliaEncrypted.ParentNode.RemoveChild( zalnoliaEncrypted );
                }

                // Saves through a MemoryStream and copies out exactly Length bytes after rewinding
                // to position zero.
                var memoryStream = new MemoryStream();
                xmlDocument.Save( memoryStream );
                memoryStream.Position = 0;
                var length           = memoryStream.Length;
                var bytes            = new byte[int.Parse( length.ToString( CultureInfo.InvariantCulture ) )];
                memoryStream.Read( bytes, 0, bytes.Length );
                return bytes;
            }
            catch(Exception ex)
            {
                this.Logger.LogCriticalError( ex.ToString(), "ExamItemPackager", "DecryptXmlDataForFlash" );
                throw new CCoreException( EErrorCodes.NO_ITEM_TO_UNZIP );
            }
        }

        /// <summary>
        /// The decrypted content is returned through bytes; the result is true whenever no
        /// exception escapes.
        /// </summary>
        internal bool ValidateAndDecryptFile( string strItemIdentifier, int sectionId, string filename, ref byte[] bytes, bool exportFlow, System.Security.SecureString securePassword )
        {
            bytes = this.ExecuteAction(() => this.Storage.ReadAllBytes(filename), 100, $"Not able to read data file : '{filename}'");

            this.DecryptFileContent( ref bytes, exportFlow, securePassword );

            return true;
        }

        /// <summary>
        /// The item's page (its P1.xml) as its readers take it: the page element itself, the page 007's PageMarker
        /// marks (CLocalExamHTML.MarkHtmlExam, ExamMarkerController) - an item is one page. After
        /// ValidateItemForRequiredContent it is plain when the restart key is required, else encrypted with the advanced key.
        /// </summary>
        private string GetItemXml( string strippedItemIdentifier, int itemSessionId, string itemDirPath, bool RestartExamKeyRequired, System.Security.SecureString insecurepassword )
        {
            // Only the first page resource map in full-name order is read, so an item with several
            // pages yields only that one.
            foreach( var file in this.Storage.GetFiles( itemDirPath ).Where( f => f.Extension == DorneVia.Constants.Item.GetCcxResourceMapExtension() && f.IsPage() ).OrderBy( f => f.FullName ) )
            {
                var bytes = this.Storage.ReadAllBytes( file.FullName );
                // Without a restart key the page was advanced-encrypted by
                // ValidateItemForRequiredContent, so it is decrypted first.
                if( !RestartExamKeyRequired )
                    bytes = AdvancedEncryption.Decrypt( bytes, _encryptionConstants.GetAdvancedEncryptionKey() );

                // A leading or trailing byte-order mark is trimmed because XDocument.Parse would
                // reject it; the root is returned without indentation.
                return XDocument.Parse( Encoding.UTF8.GetString( bytes ).Trim( '\uFEFF' ) ).Root.ToString( SaveOptions.DisableFormatting );
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts the SecureString to a plain key; exportFlow selects AdvancedEncryption,
        /// otherwise the injected Encryption. Because the result is assigned only after Decrypt
        /// returns, encBytes is left unchanged if decryption throws.
        /// </summary>
        internal void DecryptFileContent(ref byte[] encBytes, bool exportFlow, System.Security.SecureString secStrPassword)
        {
            var decryptionKey = new DpApiEncryption().ToInsecureString( secStrPassword );
            encBytes = exportFlow ?  AdvancedEncryption.Decrypt( encBytes, decryptionKey ) :  this.Encryption.Decrypt( encBytes, decryptionKey );
        }

        /// <summary>
        /// Always uses AdvancedEncryption with the caller's key and an empty third argument.
        /// </summary>
        internal void EncryptFileContent( ref byte[] fileBytes, System.Security.SecureString securePassword )
        {
            var keyInsecure = new DpApiEncryption().ToInsecureString( securePassword );
            fileBytes = AdvancedEncryption.Encrypt( fileBytes, keyInsecure, string.Empty );
        }
        /// <summary>
        /// Like EncryptFileContent, but with the fixed advanced key instead of a caller password.
        /// </summary>
        internal void AdvanceEncryptFileContent( ref byte[] fileBytes )
        {
            fileBytes = AdvancedEncryption.Encrypt( fileBytes, _encryptionConstants.GetAdvancedEncryptionKey(), string.Empty );
        }

        /// <summary>
        /// Deletes the file, then writes either a PackageID element holding the StandardEncryption
        /// of the whole XML (when the length is within MAXIMUM_SIZE_TO_ENCRYPT) or the XML
        /// unchanged; e.g. "&lt;Content/&gt;" becomes "&lt;PackageID&gt;" plus its cipher text plus
        /// "&lt;/PackageID&gt;".
        /// </summary>
        protected void AppendSuppPackageIdToFile( string xmlstr, string xmlFileName )
        {
            this.ExecuteAction( () => this.Storage.DeleteFileIfExists( xmlFileName ), 100, "Not able to delete data file :" + xmlFileName );

            var sb = new StringBuilder();
            if( xmlstr.Length <= Constants.MAXIMUM_SIZE_TO_ENCRYPT )
            {
                sb.Append( string.Format( "<PackageID>{0}</PackageID>", this.StandardEncryption.Encrypt( xmlstr ) ) );
            }
            else
            {
                sb.Append( xmlstr );
            }

            this.ExecuteAction( () => this.Storage.WriteAllText( xmlFileName, sb.ToString() ), 100, "Not able to write data file :" + xmlFileName );
        }

        /// <summary>
        /// Rewrites each file in the directory after unpacking. RestartExamKeyRequired is passed on
        /// as the exportFlow flag of DecryptFileContent, so restart-key items are decrypted with
        /// AdvancedEncryption and the rest with Encryption.
        /// </summary>
        protected void ValidateItemForRequiredContent( string directory, bool RestartExamKeyRequired, bool exportFlow, bool isAPISession, System.Security.SecureString securePassword )
        {
            try
            {
                var filenames = this.Storage.GetFiles( directory );

                foreach( var file in filenames )
                {
                    // Assessment item files are left untouched unless this is an export.
                    if( ( file.Extension == DorneVia.Constants.Item.GetZalnoliaAssessmentItemExtension() ) && !exportFlow )
                    {
                        continue;
                    }

                    var fullFilePath = file.FullName;
                    var myBytes      = this.Storage.ReadAllBytes( fullFilePath );

                    // Page resource maps always take this branch; question files take it only when
                    // the directory's first html file has a stylesheet link, which
                    // IsValidityChecksHtml checks by reading that file on every call.
                    if( ( file.Extension == DorneVia.Constants.Item.GetCcxResourceMapExtension() && file.IsPage() )
                        || ( file.Extension == DorneVia.Constants.Item.GetZalnoliaQuestionItemExtension() && this.IsValidityChecksHtml( directory, RestartExamKeyRequired, securePassword ) ) )
                    {
                        // No restart key: decrypt with the password, give question files an extra
                        // standard-key layer, then advanced-encrypt everything in this branch so
                        // GetItemXml and readers can open it with fixed keys.
                        if( !RestartExamKeyRequired )
                        {
                            this.DecryptFileContent( ref myBytes, RestartExamKeyRequired, securePassword );
                            if(file.Extension == DorneVia.Constants.Item.GetZalnoliaQuestionItemExtension())
                                myBytes = this.Encryption.Encrypt( myBytes, this._encryptionConstants.GetStandardEncryptionKey());
                            myBytes = AdvancedEncryption.Encrypt( myBytes, this._encryptionConstants.GetAdvancedEncryptionKey(), string.Empty );
                        }
                        else if( file.Extension == DorneVia.Constants.Item.GetZalnoliaQuestionItemExtension() )
                        {
                            this.DecryptFileContent( ref myBytes, RestartExamKeyRequired, securePassword );
                        }
                    }
                    else if( file.Extension != DorneVia.Constants.Item.GetManifestFileExtension() )
                    {
                        this.DecryptFileContent( ref myBytes, RestartExamKeyRequired, securePassword );
                    }
                    else if( !RestartExamKeyRequired )
                    {
                        this.DecryptFileContent( ref myBytes, RestartExamKeyRequired, securePassword );
                    }

                    // Each processed file is deleted and rewritten, even when its bytes were not
                    // changed.
                    this.ExecuteAction( () => this.Storage.DeleteFileIfExists( fullFilePath ), 100, "Not able to delete data file :" + fullFilePath );
                    this.ExecuteAction( () => this.Storage.WriteAllBytes( fullFilePath, myBytes ), 100, "Not able to save file :" + fullFilePath );
                }
            }
            catch(IOException ex)
            {
                this.Logger.LogCriticalError( ex.ToString(), "ExamItemPackager", "ValidateItemForRequiredContent" );
                throw new CCoreException( EErrorCodes.NO_ITEM_TO_UNZIP );
            }
        }

        /// <summary>
        /// Encryption pass before packing: assessment item files are skipped unless a restart key
        /// is required, question files get the fixed advanced key, and every other file gets the
        /// caller's password.
        /// </summary>
        protected void ValidateItemForRequiredContent( string directory, bool RestartExamKeyRequired, System.Security.SecureString secureStrPassword )
        {
            try
            {
                var filenames = this.Storage.GetFiles( directory );

                foreach( var file in filenames )
                {
                    if( ( file.Extension == DorneVia.Constants.Item.GetZalnoliaAssessmentItemExtension() ) && !RestartExamKeyRequired )
                    {
                        continue;
                    }

                    var fullFilePath = file.FullName;
                    var myBytes      = this.Storage.ReadAllBytes( fullFilePath );

                    if( file.Extension != DorneVia.Constants.Item.GetZalnoliaQuestionItemExtension() )
                    {
                        this.EncryptFileContent( ref myBytes, secureStrPassword );
                    }
                    else
                    {
                        this.AdvanceEncryptFileContent( ref myBytes );
                    }

                    this.ExecuteAction( () => this.Storage.DeleteFileIfExists( fullFilePath ), 100, "Not able to delete data file :" + fullFilePath );
                    this.ExecuteAction( () => this.Storage.WriteAllBytes( fullFilePath, myBytes ), 100, "Not able to save file :" + fullFilePath );
                }
            }
            catch(IOException ex)
            {
                this.Logger.LogCriticalError( ex.ToString(), "ExamItemPackager", "ValidateItemForRequiredContent" );
                throw new CCoreException( EErrorCodes.NO_ITEM_TO_UNZIP );
            }
        }

        /// <summary>
        /// Tries several key layers until the result looks like HTML, and ends with
        /// NO_ITEM_TO_UNZIP if none does.
        /// </summary>
        public byte[] DecryptDataFileForMarking(string fullFileName, System.Security.SecureString secureStrPassword)
        {
            try
            {
                var bytes = this.Storage.ReadAllBytes(fullFileName);

                try
                {
                    // First attempt: advanced decryption with the caller's password. If the output
                    // does not look like HTML, a second advanced layer with the fixed key is
                    // removed from that output.
                    this.DecryptFileContent(ref bytes, true, secureStrPassword);
                    if (!this.IsValidityChecksHtml(bytes))
                        this.DecryptFileContent(ref bytes, true, new DpApiEncryption().ToSecureString(_encryptionConstants.GetAdvancedEncryptionKey()));

                }
                catch(Exception ex)
                {
                    // On a throw, bytes hold whatever the last successful step produced (the raw
                    // file if the first step failed), and the standard-key Encryption decryption
                    // is applied to them.
                    this.Logger.LogException( ex, "ExamItemPackager", "DecryptDataFileForMarking" );
                    this.DecryptFileContent(ref bytes, false, new DpApiEncryption().ToSecureString(_encryptionConstants.GetStandardEncryptionKey()));
                }

                // Final check; its exception is caught below and converted like any other failure.
                if (!this.IsValidityChecksHtml(bytes))
                    throw new Exception("Unable To Decrypt File");

                return bytes;

            }
            catch (Exception ex)
            {
                this.Logger.LogCriticalError(ex.ToString(), "ExamItemPackager", "DecryptDataFileForMarking");
                throw new CCoreException(EErrorCodes.NO_ITEM_TO_UNZIP);
            }
        }
        /// <summary>
        /// Retries the call once after sleeping the given milliseconds, e.g. 100 ms, but only for
        /// UnauthorizedAccessException; a second failure, or any other exception, propagates to the
        /// caller.
        /// </summary>
        private T0 ExecuteAction< T0 >( Func< T0 > methodHandle, int sleep, string exceptionInfoMessage )
        {
            var result = default( T0 );
            try
            {
                result = methodHandle();
            }
            catch(UnauthorizedAccessException)
            {
                this.Logger.LogError( exceptionInfoMessage, "ExamItemPackager", "ExecuteAction" );
                System.Threading.Thread.Sleep( sleep );
                result = methodHandle();
            }
            return result;
        }

        private void ExecuteAction( Action methodHandle, int sleep, string exceptionInfoMessage )
        {
            try
            {
                methodHandle();
            }
            catch(UnauthorizedAccessException)
            {
                this.Logger.LogError( exceptionInfoMessage, "ExamItemPackager", "ExecuteAction" );
                System.Threading.Thread.Sleep( sleep );
                methodHandle();
            }
        }

        /// <summary>
        /// Decodes as UTF-8 and builds a new regex per indicator on each call.
        /// </summary>
        private bool IsValidityChecksHtml(byte[] bytes)
        {
            var decodedString = new string(Encoding.UTF8.GetChars(bytes));

            return HtmlIndicators.Any(item => new Regex(item, RegexOptions.IgnoreCase).IsMatch(decodedString));
        }

        /// <summary>
        /// Reads the first *.html file in the directory and reports whether it has an element with
        /// rel="stylesheet"; if no html file exists, the null path makes ReadAllBytes throw.
        /// </summary>
        private bool IsValidityChecksHtml(string saveQuestionBatchImageItemDirPath, bool exportFlow, System.Security.SecureString secureStrPassword)
        {
            var filenames = System.IO.Directory.GetFiles(saveQuestionBatchImageItemDirPath, "*.html");
            var bytes = System.IO.File.ReadAllBytes(filenames.FirstOrDefault());
            byte[] htmlBytes;
            // Export reads the html through DecryptXmlDataForFlash; otherwise the raw bytes are
            // decrypted with Encryption and the password.
            if (exportFlow)
            {
                htmlBytes = this.DecryptXmlDataForFlash(filenames.FirstOrDefault());
            }
            else
            {
                this.DecryptFileContent(ref bytes, false, secureStrPassword);
                htmlBytes = bytes;
            }

            string decoded = Encoding.UTF8.GetString(htmlBytes, 0, htmlBytes.Length);

            // Scripts are stripped first because XDocument.Parse needs well-formed markup and
            // throws otherwise; Descendants().Elements() covers every element below the root.
            var stylesheetLinkTags = XDocument.Parse(this.RemoveScript(decoded)).Descendants().Elements().Where(e => (string)e.Attribute("rel") == "stylesheet");

            return stylesheetLinkTags.FirstOrDefault() != null;
        }

        private string RemoveScript(string decoded)
        {
            // Removes self-closing script tags and script elements up to their first closing tag,
            // case-insensitively, e.g. "<p/><script src='a.js'></script>" becomes "<p/>".
            var str = Regex.Replace(decoded, @"<script\b[^>]*?(/>|>[\s\S]*?</script\s*>)", string.Empty, RegexOptions.IgnoreCase);
            return str;
        }
    }
}
