/*
 * Writes XML log entries to one file configured through static properties, filters them by
 * severity and rotates the file once it reaches a size limit. Write is the core. It drops entries
 * above LevelToLog, renames an oversized file with a time stamp, zips older rotated files through
 * Archive, and then appends one LogEntry element. The WriteCritical to WriteDebug wrappers fix the
 * level and the stack depth, and their exception overloads add PrepareExceptionForLogging text
 * when LogExceptions is set. All settings are shared static state, so FilePathToLog,
 * ArchiveFileExtension, LevelToLog and MaxLogSizeInBytes need values before the first Write.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace ZALNOLIA.Utilities.Logging 
{
    #region CLog class
    public class CLog
    {
        #region Logging Levels enum
        /// <summary>
        /// Lower values are more severe. With LevelToLog = Warning, Write keeps Critical (1), Error
        /// (2) and Warning (3).
        /// </summary>
        public enum LoggingLevels
        {
            Critical = 1,
            Error,
            Warning,
            Information,
            Debug
        }
        #endregion

        #region Member Variables
        private static string m_FilePathToLog;
        /// <summary>
        /// Directory plus file name without its final extension, derived by the FilePathToLog
        /// setter; rotated file names are built from it.
        /// </summary>
        private static string m_ArchiveFilePath;
        private static string m_ArchiveFileExtension;
        private static LoggingLevels m_LevelToLog;
        private static long m_MaxLogSizeInBytes;
        private static long m_MaxAgeOfLogFileArchivesInMinutes;
        private static bool m_LogExceptions;
        /// <summary>
        /// Frame depth that makes the recorded source the caller of a public wrapper: frame 0 is
        /// the three-argument Write, frame 1 the wrapper and frame 2 its caller.
        /// </summary>
        private const int STACK_FRAME_FOR_WRAPPER_METHOD = 2;
        /// <summary>
        /// Folder that receives zip files, set only from a rooted FilePathToLog as the Log_Archive
        /// subfolder beside the log.
        /// </summary>
        private static string m_ZipStoragePath;
        private const string ZipArchiveFolder = "Log_Archive";
        #endregion

        #region public static properties
        
        public static string ArchiveFileExtension
        {
            get { return m_ArchiveFileExtension; }
            // Null or empty values keep the previous extension. The extension is given without a
            // dot, because Archive and Write add the '.' themselves.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    m_ArchiveFileExtension = value;
                }
            }
        }
        public static string FilePathToLog
        {
            get { return m_FilePathToLog; }
            set
            {
                // Null or empty input leaves the log path and every derived path unchanged.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                m_FilePathToLog = value;

                // The path is split on backslashes only. For C:\logs\app.trace.log the parts are
                // C:, logs and app.trace.log, and dropping the last extension gives app.trace, so
                // m_ArchiveFilePath becomes C:\logs\app.trace. A name without a dot is kept whole.
                string[] parts = m_FilePathToLog.Split('\\');
                StringBuilder sb = new StringBuilder();

                string[] fileParts = parts[parts.Length - 1].Split('.');
                StringBuilder sbFile = new StringBuilder(fileParts[0]);

                for (int x = 1; x < fileParts.Length - 1; x++)
                {
                    sbFile.Append(".");
                    sbFile.Append(fileParts[x]);
                }

                for (int x = 0; x < parts.Length - 1; x++) { sb.Append(parts[x]); sb.Append("\\"); }

                m_ArchiveFilePath = sb.ToString() + sbFile.ToString();

                // set path to store zip files.
                if (Path.IsPathRooted(m_FilePathToLog))
                {
                    // A relative path leaves m_ZipStoragePath at its previous value.
                    FileInfo fileInfo = new FileInfo(m_FilePathToLog);
                    m_ZipStoragePath = Path.Combine(fileInfo.Directory.FullName, CLog.ZipArchiveFolder);
                }
            }
        }

        public static LoggingLevels LevelToLog
        {
            get { return m_LevelToLog; }
            set { m_LevelToLog = value; }
        }
        public static bool LogSourceCodeInfo { get; set; }
        public static long MaxLogSizeInBytes
        {
            get { return m_MaxLogSizeInBytes; }
            set { m_MaxLogSizeInBytes = value; }
        }

        /// <summary>
        /// Age in minutes after which existing log file archives will be archived automatically.
        /// </summary>
        public static long MaxAgeOfLogFileArchivesInMinutes
        {
            get { return m_MaxAgeOfLogFileArchivesInMinutes; }
            set { m_MaxAgeOfLogFileArchivesInMinutes = value; }
        }

        public static bool LogExceptions
        {
            get { return m_LogExceptions; }
            set { m_LogExceptions = value; }
        }

        #endregion

        #region public static functions
        /// <summary>
        /// Zips one rotated log into the zip folder and deletes the original. The zip name cuts the
        /// path at the first '.' plus ArchiveFileExtension, so with extension log,
        /// C:\logs\app_x.log becomes C:\logs\app_x.zip. This cut runs before the try block, so a
        /// path without that text throws to the caller. Failures while zipping, moving or deleting
        /// are swallowed, which can leave the zip beside the log or leave the log in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Archive(string pathtoLogFile)
        {
            string zippedFilePath = string.Concat(pathtoLogFile.Substring(0, pathtoLogFile.IndexOf("." + ArchiveFileExtension, StringComparison.Ordinal)), ".zip");
            string name = Path.GetFileName(zippedFilePath);

            FastZip zip = new FastZip();
            try
            {
                // Recursion is off and the filter is the file's own name, so only that file from
                // its directory goes into the zip.
                zip.CreateZip(zippedFilePath, Path.GetDirectoryName(pathtoLogFile), false, Path.GetFileName(pathtoLogFile));

                // create directory if it does not exist.
                if (!Directory.Exists(m_ZipStoragePath))
                {
                    Directory.CreateDirectory(m_ZipStoragePath);
                }

                // create zip archive and store in the zipStoragePath.
                File.Move(zippedFilePath, string.Format(@"{0}\{1}", m_ZipStoragePath, name));

                // Delete CFA file.
                File.Delete(pathtoLogFile);
            }
            catch (Exception)
            {
                //ignored
            }
        }

        /// <summary>
        /// Passing STACK_FRAME_FOR_WRAPPER_METHOD records the caller of this overload as the
        /// source. Synchronized on a static method locks on the type, so Write and Archive never
        /// overlap within one process, and Write can call Archive while holding that lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Write(LoggingLevels logType, string logMessage)
        {
            Write(logType, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Write(LoggingLevels logType, string logMessage, Int32 stackFrameOfMethod)
        {
            // The static field starts at 0, which is below every level, so nothing is written
            // until LevelToLog is set.
            if (logType > LevelToLog)
            {
                return;
            }

            if (File.Exists(m_FilePathToLog))
            {
                long length = new FileInfo(FilePathToLog).Length;
                long maxLength = m_MaxLogSizeInBytes;
                // Rotation happens on the write that finds the file at or over the limit, before
                // the new entry is appended, so that entry starts a fresh file.
                if (length >= maxLength)
                {
                    // Archive file.
                    string path = m_FilePathToLog;
                    if (path != null)
                    {
                        var directoryName = new FileInfo(m_FilePathToLog).DirectoryName;
                        if (directoryName != null)
                        {
                            // Archive older log files
                            string[] files = Directory.GetFiles(directoryName, "*." + ArchiveFileExtension, SearchOption.TopDirectoryOnly);
                            // Files with the archive extension in the log's folder are zipped once
                            // their creation time is at least MaxAgeOfLogFileArchivesInMinutes
                            // old. The live log also matches the pattern, and the full-path
                            // comparison skips it.
                            for (int i = 0; i < files.Length; i++)
                            {
                                string logFile = files[i];
                                TimeSpan age = (DateTime.Now - File.GetCreationTime(logFile)); 
                                if (age.TotalMinutes >= m_MaxAgeOfLogFileArchivesInMinutes &&
                                    !string.Equals(Path.GetFullPath(logFile), Path.GetFullPath(m_FilePathToLog), StringComparison.OrdinalIgnoreCase))
                                {
                                    Archive(logFile);
                                }
                            }
                        }
                    }
                    // Archive existing file
                    DateTime currentTime = DateTime.Now;
                    string archiveFilePath;
                    if (m_FilePathToLog != null)
                    {
                        // The current contents are rewritten in place between [StartArchived] and
                        // [EndArchived] marker lines before the rename, so the rotated file
                        // carries those markers around its entries.
                        string existingLog = "";
                        using (var r = File.OpenText(m_FilePathToLog))
                        {
                            existingLog = r.ReadToEnd();
                        }
                        using (var op = new StreamWriter(m_FilePathToLog))
                        {
                            op.WriteLine("[StartArchived]");
                            op.WriteLine(existingLog);
                            op.WriteLine("[EndArchived]");
                            op.Close();
                        }
                    }

                    // The rotated name is the archive base plus a minute-level time stamp, the
                    // milliseconds and the extension, for example
                    // C:\logs\app_<yyyyMMdd>_<HHmm>_123.log. If that name already exists the move
                    // is skipped, and the marked-up file stays live and keeps growing.
                    archiveFilePath = string.Format("{0}_{1}_{2}.{3}",
                        m_ArchiveFilePath, currentTime.ToString("yyyyMMdd_HHmm"),
                        currentTime.Millisecond, ArchiveFileExtension);

                    // Move existing log file to archive
                    if (File.Exists(archiveFilePath) == false)
                    {
                        File.Move(FilePathToLog, archiveFilePath);
                    }
                }
            }

            // Appends in UTF-16, one indented LogEntry element per call, so the file is a run of
            // sibling elements with no single root.
            using (var streamWiter = new StreamWriter(FilePathToLog, true, Encoding.Unicode))
            {
                using (var streamWriter = new XmlTextWriter((TextWriter) streamWiter))
                {
                    streamWriter.Formatting = Formatting.Indented;
                    streamWriter.WriteStartElement("LogEntry");

                    streamWriter.WriteStartElement("Origin");
                    streamWriter.WriteString(logType.ToString());
                    streamWriter.WriteEndElement();

                    streamWriter.WriteStartElement("DateTime");
                    streamWriter.WriteString(DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"));
                    streamWriter.WriteEndElement();

                    if (LogSourceCodeInfo)
                    {
                        streamWriter.WriteStartElement("Class");
                        // The source method is the frame stackFrameOfMethod deep in a new stack
                        // trace, so a wrong depth records the wrong method.
                        StackFrame stackFrame = new StackTrace().GetFrame(stackFrameOfMethod);
                        MethodBase methodBase = stackFrame.GetMethod();
                        if (methodBase.ReflectedType != null)
                        {
                            streamWriter.WriteString(methodBase.ReflectedType.FullName);
                        }
                        streamWriter.WriteEndElement();

                        streamWriter.WriteStartElement("Member");
                        streamWriter.WriteString(methodBase.ToString());
                        streamWriter.WriteEndElement();

                        // Takes the first attribute whose XML serialization contains Category="
                        // and keeps the text after that marker. Attributes that fail to serialize,
                        // lack the marker or throw while slicing are passed over, and
                        // ClassCategory stays empty when none match.
                        object[] attributes = methodBase.GetCustomAttributes(true);
                        string customAttribues = string.Empty;

                        int index = 0;
                        for (; index < attributes.Length; ++index)
                        {
                            object attribute = attributes[index];
                            try
                            {
                                string text = SerializeObject(attribute);
                                if (text == null)
                                    continue;
                                int num = text.IndexOf("Category=\"", StringComparison.Ordinal);
                                if (num < 0)
                                    continue;
                                int startIndex = text.IndexOf("\"", StringComparison.Ordinal);
                                if (startIndex < 0)
                                    continue;
                                customAttribues = text.Substring(num + "Category=\"".Length, startIndex - num - "\"".Length + 1);
                                break;
                            }
                            catch
                            {
                            }
                        }
                        streamWriter.WriteStartElement("ClassCategory");
                        streamWriter.WriteString(customAttribues);
                        streamWriter.WriteEndElement();
                    }

                    streamWriter.WriteStartElement("LogMessage");
                    streamWriter.WriteString(logMessage);
                    streamWriter.WriteEndElement();
                    streamWriter.WriteEndElement();
                    streamWriter.WriteWhitespace(Environment.NewLine);
                    streamWriter.Close();
                }

                streamWiter.Close();
            }
        }

        /// <summary>
        /// Serializes an object.
        /// </summary>
        /// <param name="pObject">The object to serialize.</param>
        public static string SerializeObject(object pObject)
        {
            // Serializes using the object's runtime type, as UTF-8 with no XML declaration. Any
            // failure, including a null argument or a type XmlSerializer cannot handle, is printed
            // to the console and returns null, which Write treats as no category.
            try
            {
                var xmlSerializer = new System.Xml.Serialization.XmlSerializer(pObject.GetType());
                var memoryStream = new MemoryStream();
                var xmlWriterSettings = new XmlWriterSettings() { Indent = true, OmitXmlDeclaration = true, Encoding = Encoding.UTF8 };
                var xmlWriter = XmlWriter.Create(memoryStream, xmlWriterSettings);
                xmlSerializer.Serialize(xmlWriter, pObject);
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        #region simplified write methods

        /// <summary>
        /// Each wrapper fixes the level and passes STACK_FRAME_FOR_WRAPPER_METHOD, so the entry
        /// names the wrapper's caller.
        /// </summary>
        public static void WriteCritical(string logMessage) => CLog.Write(LoggingLevels.Critical, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);

        public static void WriteError(string logMessage) => CLog.Write(LoggingLevels.Error, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);

        public static void WriteWarning(string logMessage) => CLog.Write(LoggingLevels.Warning, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);

        public static void WriteInformation(string logMessage) => CLog.Write(LoggingLevels.Information, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);

        public static void WriteDebug(string logMessage) => CLog.Write(LoggingLevels.Debug, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);

        /// <summary>
        /// With LogExceptions off, the exception is dropped and only the message is written. With
        /// it on, the exception text is appended to the message with no separator. The other four
        /// exception overloads follow the same pattern.
        /// </summary>
        public static void WriteCritical(string logMessage, Exception ex)
        {
            if (m_LogExceptions)
            {
                CLog.Write(LoggingLevels.Critical, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                CLog.Write(LoggingLevels.Critical, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        public static void WriteError(string logMessage, Exception ex)
        {
            if (m_LogExceptions)
            {
                CLog.Write(LoggingLevels.Error, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                CLog.Write(LoggingLevels.Error, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        public static void WriteWarning(string logMessage, Exception ex)
        {
            if (m_LogExceptions)
            {
                CLog.Write(LoggingLevels.Warning, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                CLog.Write(LoggingLevels.Warning, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        public static void WriteInformation(string logMessage, Exception ex)
        {
            if (m_LogExceptions)
            {
                CLog.Write(LoggingLevels.Information, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                CLog.Write(LoggingLevels.Information, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        public static void WriteDebug(string logMessage, Exception ex)
        {
            if (m_LogExceptions)
            {
                CLog.Write(LoggingLevels.Debug, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                CLog.Write(LoggingLevels.Debug, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        /// <summary>
        /// Builds type and message lines for the exception and then for each inner exception,
        /// outermost first, joined by CRLF. For example, an InvalidOperationException wrapping an
        /// IOException gives Exception lines for the first and InnerException lines for the second.
        /// Stack traces are left out, and a null ex throws.
        /// </summary>
        private static string PrepareExceptionForLogging(Exception ex)
        {
            StringBuilder dump = new StringBuilder(string.Format("Exception Type: {0}\r\nException Message: {1}", ex.GetType(), ex.Message));

            ex = ex.InnerException;

            while (ex != null)
            {
                dump.AppendFormat("\r\nInnerException Type: {0}\r\nInnerException Message: {1}", ex.GetType(), ex.Message);
                ex = ex.InnerException;
            }

            return dump.ToString();
        }
        #endregion
        #endregion
    }
    #endregion
}
