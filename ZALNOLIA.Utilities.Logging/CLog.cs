#region

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;

#endregion

namespace ZALNOLIA.Utilities.Logging
{
    /** <summary>Provides logging capabilities for debugging.</summary>
          */
    public class CLog
    {
        /** <summary> Gets or sets whether information describing the source code is logged.</summary>	
        	 * <value> Whether information describing the source code is logged.</value>	
        	 */
        public static bool LogSourceCodeInfo { get; set; } = true;
        #region Constants and Fields

        /// <summary>
        /// Frame 0 is the Write overload that builds the stack trace, frame 1 is the wrapper such
        /// as WriteError, and frame 2 is that wrapper's caller. A caller that goes straight to the
        /// three-argument Write must pass 1 to get its own method.
        /// </summary>
        private const int STACK_FRAME_FOR_WRAPPER_METHOD = 2;

        /** <summary>Full pathname of the log file.</summary>	
    	 * <value>The full pathname of the log file.</value>	
    	 */
        public static string FilePathToLog
        {
            get => m_FilePathToLog;
            set
            {
                // A null or empty value is ignored, and the previous path and the paths derived
                // from it stay as they were.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                m_FilePathToLog = value;

                // The path is split only on backslashes, so a path using forward slashes is
                // treated as a bare file name.
                var tSplit = m_FilePathToLog.Split('\\');
                var tFileName = tSplit[tSplit.Length - 1].Split('.');

                var tLogFileName = new StringBuilder();
                var tArchiveFileName = new StringBuilder(tFileName[0]);

                // Every dot-separated segment except the last is kept, so only the final extension
                // is dropped. Example: "app.run.xml" becomes "app.run_Archive_".
                for (var i = 1; i < tFileName.Length - 1; i++)
                {
                    tArchiveFileName.Append('.');
                    tArchiveFileName.Append(tFileName[i]);
                }

                tArchiveFileName.Append("_Archive_");

                for (var i = 0; i < tSplit.Length - 1; i++)
                {
                    tLogFileName.Append(tSplit[i]);
                    tLogFileName.Append('\\');
                }

                // The archive path is a stem. The timestamp and extension are added at rollover
                // time.
                m_ArchiveFilePath = tLogFileName + tArchiveFileName.ToString();
                // The zip folder is updated only for rooted paths. With a relative path it keeps
                // its earlier value.
                if (Path.IsPathRooted(m_FilePathToLog))
                {
                    var fInfo = new FileInfo(m_FilePathToLog);
                    m_ZipStoragePath = Path.Combine(fInfo.Directory.FullName, ZipArchiveFolder);
                }
            }
        }

        public enum LoggingLevels
        {
            Critical = 1,
            Error = 2,
            Warning = 3,
            Information = 4,
            Debug = 5,
            // The names the core's Logger and the updater's settings use for the same levels.
            None = 0,
            CRITICAL = Critical,
            ERROR = Error,
            WARNING = Warning,
            INFO = Information,
            Informational = Information,
            DEBUG = Debug,
            Verbose = Debug
        }

        /// <summary>
        /// Stack frames to pass to the three-argument Write: LOG_FILE is the caller of a logger that
        /// wraps Write in a method of its own (Write, the wrapper's helper, the wrapper, its caller).
        /// </summary>
        public enum LoggerMethods
        {
            LOG_FILE = 3
        }

        /** <summary>
    	 * Indicates what lowest level of logging will be performed.<see cref="LoggingLevels"/>	
    	 * </summary>	
    	 * <value>Logging level. See <see cref="LoggingLevels">LoggingLevels Class</see> </value>	
    	 */
        public static LoggingLevels LevelToLog
        {
            get => m_LevelToLog;
            set => m_LevelToLog = value;
        }

        /** <summary>
    	 * The maximum size of the log file before being archived. (Each error log becomes part of an ever increasing archived log file). 
    	 * </summary>	
    	 * <value>The maximum size of the log file before being archived.</value>	
    	 */
        public static long MaxLogSizeInBytes
        {
            get => m_MaxLogSizeInBytes;
            set => m_MaxLogSizeInBytes = value;
        }

        /** <summary>
    	 * Maximum age of log file archives.
    	 * </summary>	
    	 * <value>The Maximum age of log file archives.</value>
    	 */
        public static long MaxAgeOfLogFileArchivesInMinutes
        {
            get => m_MaxAgeOfLogFileArchivesInMinutes;
            set => m_MaxAgeOfLogFileArchivesInMinutes = value;
        }

        /** <summary>
    	 * Instruct the logger whether or not to log the exceptions.
    	 * </summary>	
    	 * <value>Boolean value specifying whether or not to log the exceptions.</value>	
    	 */
        public static bool LogExceptions
        {
            get => m_LogExceptions;
            set => m_LogExceptions = value;
        }

        private static string m_FilePathToLog = Directory.GetCurrentDirectory() + "\\Log.xml";

        private static string m_ArchiveFilePath = Directory.GetCurrentDirectory() + "\\Log_Archive_";

        /** <summary>
    	 * The file extension of the archived file.
    	 * </summary>	
    	 * <value>The file extension.</value>	
    	 */
        public static string ArchiveFileExtension
        {
            get => m_ArchiveFileExtension;
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    m_ArchiveFileExtension = value;
                }
            }
        }

        private static string m_ArchiveFileExtension = "xml";

        private static LoggingLevels m_LevelToLog = LoggingLevels.Information;

        private static long m_MaxLogSizeInBytes = 2000000;

        private static long m_MaxAgeOfLogFileArchivesInMinutes = 2880;

        private static bool m_LogExceptions = true;
        private const string ZipArchiveFolder = "Log_Archive";
        private static string m_ZipStoragePath = Directory.GetCurrentDirectory() + "\\Log_Archive";

        #endregion

        #region Utility methods
        /** <summary>
    	 * Compresses the given archived log file into a zip file in the archive folder and deletes the original. 
    	 * </summary>	
    	 *	
    	 * <param name="pathtoLogFile">Full pathname of the pathto log file.</param>
    	 */
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Archive(string pathtoLogFile)
        {
            // This throws if the path does not contain "." followed by ArchiveFileExtension,
            // because IndexOf then returns -1. The exception is raised before the try block, so
            // nothing catches it here.
            var subStr = pathtoLogFile.Substring(0, pathtoLogFile.IndexOf("." + ArchiveFileExtension, StringComparison.Ordinal)) + ".zip";
            var newZipFileName = Path.GetFileName(subStr);
            var fzip = new FastZip();
            try
            {
                // The zip is first created beside the archive, and only the one named file goes
                // into it (no recursion).
                fzip.CreateZip(subStr, Path.GetDirectoryName(pathtoLogFile), false, Path.GetFileName(pathtoLogFile));

                if (!Directory.Exists(m_ZipStoragePath))
                {
                    Directory.CreateDirectory(m_ZipStoragePath);
                }

                // File.Move throws if a zip with the same name already exists in the folder. That
                // is caught below, and the unzipped archive is left in place.
                File.Move(subStr, $"{m_ZipStoragePath}\\{newZipFileName}");
                // The original is deleted only after the zip has been moved, so a failure at any
                // earlier step keeps the log data.
                File.Delete(pathtoLogFile);
            }
            catch (Exception)
            {
                //Do Nothin, might catch error if Log file was open at time of attempted archive
            }
        }

        /** <summary>
    	 * The normal operation is to log only those messages whose type coincides with the current <see cref="LevelToLog">log level.</see>	
    	 * In such cases the <paramref name="logMessage"/> will be written to the current log file.
    	 * <br></br><br></br>
   	 * For instance, if the logging level is set to <see cref="LoggingLevels.Warning">warning</see> only <see cref="WriteWarning(string,System.Exception)">warnings</see> and 
    	 * <see cref="WriteError(string,System.Exception)">higher</see> error messages will be logged. <br></br><br></br>
    	 * <paramref name="logMessage"/> can be rich text. See format hints in <see cref="System.String.Format(string,object)"/> method.
    	 * <br></br> 
    	 * <br></br> 
    	 * <b>Example:</b> <code> CLog.Write(LoggingLevels.Warning, "Shall be logged"); </code> 
    	 * <br></br> 
    	 * <b>And</b>  <code> CLog.Write(LoggingLevels.Debug, "{0}  {1}", "Hello", "World"); </code> <br></br> 
    	 * The above message will be logged as "Hello World".<br></br> 
    	 * </summary>	
    	 *	
    	 * <param name="logType">Type of the logging level. See <see cref="LoggingLevels">LoggingLevels Class</see>.
    	 * </param>	
    	 * 	
    	 * <param name="logMessage">Text of the log message.</param>	
    	 */
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Write(LoggingLevels logType, string logMessage)
        {
            // This overload adds one more frame on top of the three-argument Write, so passing 2
            // resolves to this method's caller, just as it does for the WriteXxx wrappers.
            Write(logType, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }

        /** <summary>
    	 * The normal operation is to log only those messages whose type coincides with the current <see cref="LevelToLog">log level.</see> 
    	 * In such cases the <paramref name="logMessage"/> will be written to the current log file. <br></br><br></br>
    	 * For instance, if the logging level is set to <see cref="LoggingLevels.Warning">warning</see> only <see cref="WriteWarning(string,System.Exception)">warnings</see> and 
    	 * <see cref="WriteError(string,System.Exception)">higher</see> error messages will be logged. <br></br><br></br>
    	 * <paramref name="logMessage"/> can be rich text. See format hints in <see cref="System.String.Format(string,object)"/> method. <br></br> 
    	 * <br></br> <b>Example:</b> <code> CLog.Write(LoggingLevels.Warning, "Shall be logged"); </code> <br></br> <b>And</b>  
    	 * <code> CLog.Write(LoggingLevels.Debug, "{0}  {1}", "Hello", "World"); </code>  <br></br> The above message will be
    	 * logged as "Hello World".<br></br> 
    	 * </summary>	
    	 *	
    	 * <param name="logType">Type of the logging level. See <see cref="LoggingLevels">LoggingLevels Class</see>.
    	 * </param>	
    	 * 	
    	 * <param name="logMessage">Text of the log message.</param>	
    	 *	
    	 * <param name="stackFrameOfMethod">The stack frame of the method.</param>
    	 */
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Write(LoggingLevels logType, string logMessage, int stackFrameOfMethod)
        {
            // The enum values rise as severity falls (Critical = 1 through Debug = 5). A message
            // is kept only when its value is at or below LevelToLog, so at Warning (3) the levels
            // Critical, Error and Warning are written.
            if (logType > LevelToLog)
            {
                return;
            }

            // Rollover is checked before each write, so the entry that crosses the limit still
            // lands in the current file, and the next entry starts a new one.
            if (File.Exists(m_FilePathToLog) && new FileInfo(FilePathToLog).Length >= m_MaxLogSizeInBytes)
            {
                //Zip archive files that have grown too old
                if (FilePathToLog != null)
                {
                    var pathToLogFiles = new FileInfo(FilePathToLog).DirectoryName;
                    if (pathToLogFiles != null)
                    {
                        // The pattern matches only the default "Log_Archive_" stem. An archive
                        // stem built from a different log name, such as "App_Archive_", is not
                        // swept here.
                        foreach (var fileName in Directory.GetFiles(pathToLogFiles, ("*Log_Archive_*." + ArchiveFileExtension)))
                        {
                            var elapsed = DateTime.Now - File.GetCreationTime(fileName);
                            // The default of 2880 minutes is two days. Age is measured from the
                            // file's creation time, not from its last write.
                            if (elapsed.TotalMinutes >= m_MaxAgeOfLogFileArchivesInMinutes)
                            {
                                Archive(fileName);
                            }
                        }
                    }
                }

                //... and move on to the current one
                var dt = DateTime.Now;

                if (FilePathToLog != null)
                {
                    // Events are appended as bare elements with no shared root, so the file is not
                    // a single XML document until it is wrapped here.
                    var text = "";

                    //Wrap the logged events in a root element
                    using (var sr = File.OpenText(FilePathToLog))
                    {
                        text = sr.ReadToEnd();
                    }

                    // The file is reopened without the append flag, which overwrites it with the
                    // wrapped content. It must be read in full first, or the text would be lost.
                    using (var sw = new StreamWriter(FilePathToLog))
                    {
                        sw.WriteLine("<xml>");
                        sw.WriteLine(text);
                        sw.WriteLine("</xml>");
                        sw.Close();
                    }
                }

                // The milliseconds are added so that two rollovers within the same second get
                // different names. Example: "Log_Archive_20240101_120000_57.xml".
                var Path = $"{m_ArchiveFilePath}{dt:yyyyMMdd_HHmmss_}{dt.Millisecond}.{ArchiveFileExtension}";

                // If the name is already taken the move is skipped, so the oversized file stays in
                // place and the new event is appended to it.
                if (!File.Exists(Path))
                {
                    File.Move(FilePathToLog, Path);
                }
            }

            // Every call opens the file in append mode with UTF-16 encoding and closes it again,
            // so nothing is held open between entries.
            using (var sw = new StreamWriter(FilePathToLog, true, Encoding.Unicode))
            {
                using (var w = new XmlTextWriter(sw) { Formatting = Formatting.Indented })
                {
                    w.WriteStartElement("event");
                    w.WriteStartElement("type");
                    w.WriteString(logType.ToString());
                    w.WriteEndElement();

                    w.WriteStartElement("time");
                    w.WriteString(DateTime.Now.ToString("HH:mm:ss ddd dd MMM yyyy"));
                    w.WriteEndElement();
                    if (LogSourceCodeInfo)
                    {
                        w.WriteStartElement("class");
                        // The index is counted from the Write overload that creates the
                        // StackTrace. An index past the end of the stack yields a null frame, and
                        // the GetMethod call then throws.
                        var mb = new StackTrace().GetFrame(stackFrameOfMethod).GetMethod();

                        if (mb.ReflectedType != null)
                            w.WriteString(mb.ReflectedType.FullName);

                        w.WriteEndElement();


                        w.WriteStartElement("method");
                        w.WriteString(mb.ToString());
                        w.WriteEndElement();

                        // Attributes are serialized to XML and searched for an AuditKey element.
                        // The first one found wins, and if none has one the key stays empty.
                        var customAttribute = mb.GetCustomAttributes(true);
                        var key = string.Empty;
                        foreach (var t in customAttribute)
                        {
                            try
                            {
                                var attribute = SerializeObject(t);
                                if (attribute == null)
                                {
                                    continue;
                                }
                                var iKeyStart = attribute.IndexOf("<AuditKey>", StringComparison.Ordinal);
                                if (iKeyStart < 0) continue;
                                var iKeyEnd = attribute.IndexOf("</AuditKey>", StringComparison.Ordinal);
                                if (iKeyEnd < 0) continue;

                                // The length argument is iKeyEnd - iKeyStart - 10; since
                                // "<AuditKey>" is 10 characters, this is exactly the text between
                                // the tags. Example: start 4, end 20 gives a start index of 14 and
                                // a length of 6.
                                key = attribute.Substring(iKeyStart + "<AuditKey>".Length, (iKeyEnd)- iKeyStart - "</AuditKey>".Length + 1);
                                break;
                            }
                            catch
                            {
                            }
                        }


                        w.WriteStartElement("auditKey");
                        w.WriteString(key);
                        w.WriteEndElement();
                    }
                    w.WriteStartElement("text");
                    w.WriteString(logMessage);
                    w.WriteEndElement();

                    w.WriteEndElement();
                    // The newline keeps each event on its own line. The closing element is written
                    // before the writer is closed.
                    w.WriteWhitespace(Environment.NewLine);
                    w.Close();
                }

                sw.Close();
            }
        }

        /// <summary>
        /// Returns the object as UTF-8 XML without a declaration, or null if the type cannot be
        /// serialized with XmlSerializer. Failures are printed to the console rather than thrown.
        /// </summary>
        public static string SerializeObject(object pObject)
        {
            try
            {
                var xmlizedString = string.Empty;
                var xs = new XmlSerializer(pObject.GetType());
                var ms = new MemoryStream();
                var xws = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, Encoding = Encoding.UTF8 };
                var w = XmlWriter.Create(ms, xws);
                xs.Serialize(w, pObject);
                xmlizedString = Encoding.UTF8.GetString(ms.ToArray());
                return xmlizedString;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        /** <summary>
    	 * Critical error. Requires administrative action. 
    	 * </summary>	
    	 * <param name="logMessage">Text of the log message.</param>
    	 */
        public static void WriteCritical(string logMessage)
        {
            Write(LoggingLevels.Critical, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }

        /** <summary>
    	 * System error. 
    	 * </summary>	
    	 * <param name="logMessage">Text of the log message.</param>
    	 */
        public static void WriteError(string logMessage)
        {
            Write(LoggingLevels.Error, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }

        /** <summary>
    	 * Warning, something is not in the neat order but can be fixed automatically. 
    	 * </summary>	
    	 * 	
    	 * <param name="logMessage">Text of the log message.</param>
    	 */
        public static void WriteWarning(string logMessage)
        {
            Write(LoggingLevels.Warning, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }

        /** <summary>
    	 * Information. 
    	 * </summary>	
    	 *	
    	 * <param name="logMessage">Text of the log message.</param>
    	 */
        public static void WriteInformation(string logMessage)
        {
            Write(LoggingLevels.Information, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }

        /** <summary>
    	 * Debug purposes only. 
    	 * </summary>	
    	 *	
    	 * <param name="logMessage">Text of the log message.</param>
    	 */
        public static void WriteDebug(string logMessage)
        {
            Write(LoggingLevels.Debug, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }

        /** <summary>
    	 * Writes Critical known or unexpected issue into the registered log file and extends the message by adding the exception details.
    	 * </summary>	
    	 *	
    	 * <param name="logMessage">Text of the log message.</param>	
    	 *	
    	 * <param name="ex">Exception of an undetermined type.</param>
    	 */
        public static void WriteCritical(string logMessage, Exception ex)
        {
            if (m_LogExceptions)
            {
                Write(LoggingLevels.Critical, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                Write(LoggingLevels.Critical, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        /** <summary>
    	 * Writes Error known or unexpected issue into the registered log file and extends the message by adding the exception details.
    	 * </summary>	
    	 *	
    	 * <param name="logMessage">Text of the log message.</param>	
    	 *	
    	 * <param name="ex">Exception of an undetermined type.</param>
    	 */
        public static void WriteError(string logMessage, Exception ex)
        {
            if (m_LogExceptions)
            {
                Write(LoggingLevels.Error, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                Write(LoggingLevels.Error, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        /** <summary>
    	 * Writes Warning about possible issue into the registered log file and extends the message by adding the exception details.
    	 * </summary>	
    	 *	
    	 * <param name="logMessage">Text of the log message.</param>	
    	 *	
    	 * <param name="ex">Exception of an undetermined type.</param>
    	 */
        public static void WriteWarning(string logMessage, Exception ex)
        {
            if (m_LogExceptions)
            {
                Write(LoggingLevels.Warning, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                Write(LoggingLevels.Warning, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        /** <summary>
    	 * Writes Information into the registered log file and extends the message by adding the exception details.
    	 * </summary>	
    	 *	
    	 * <param name="logMessage">Text of the log message.</param>	
    	 *	
    	 * <param name="ex">Exception of an undetermined type.</param>
    	 */
        public static void WriteInformation(string logMessage, Exception ex)
        {
            if (m_LogExceptions)
            {
                Write(LoggingLevels.Information, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                Write(LoggingLevels.Information, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        /** <summary>
    	 * Writes the debug information into the registered log file and extends the message by adding the exception details. 
    	 * </summary>	
    	 *	
    	 * <param name="logMessage">Text of the log message.</param>	
    	 *	
    	 * <param name="ex">Exception of an undetermined type.</param>
    	 */
        public static void WriteDebug(string logMessage, Exception ex)
        {
            if (m_LogExceptions)
            {
                Write(LoggingLevels.Debug, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                Write(LoggingLevels.Debug, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        private static string PrepareExceptionForLogging(Exception ex)
        {
            // Each exception in the chain adds a " #..." segment, so the details stay on the same
            // line as the message text. This throws if ex is null.
            var builder = new StringBuilder(string.Format(" #Exception type: {0}, Message: {1}", ex.GetType(), ex.Message));

            ex = ex.InnerException;

            while (ex != null)
            {
                builder.AppendFormat(" #Inner exception type: {0}, Message: {1}", ex.GetType(), ex.Message);
                ex = ex.InnerException;
            }

            return builder.ToString();
        }

        #endregion

    } /* end CLog */
} /* end namespace */
