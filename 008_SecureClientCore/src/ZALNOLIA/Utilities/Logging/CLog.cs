using System.Runtime.CompilerServices;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml.Serialization;
using ZALNOLIA.Utilities;

namespace ZALNOLIA.Utilities.Logging
{
    /// <summary>
    /// This is a custom log that writes critical, error, warning and information logs to the specified file.
    /// The only method to write these logs is the static Write method, below.
    /// </summary>
    public class CLog
    {
        /// <summary>
        /// Frame 0 is the inner Write and frame 1 is the public overload or WriteX wrapper, so
        /// frame 2 is the method that asked to log.
        /// </summary>
        private const int STACK_FRAME_FOR_WRAPPER_METHOD = 2;
        /// <summary>
        /// This is the folder name, under the log's own directory, that zipped archives are moved
        /// into.
        /// </summary>
        private const string ZipArchiveFolder = "Log_Archive";

        private static string m_FilePathToLog;
        private static string m_ZipStoragePath;
        private static string m_ArchiveFilePath;
        private static string m_ArchiveFileExtension;
        /// <summary>
        /// Left unset this is 0, which is below every level (Critical is 1), so nothing is written
        /// until LevelToLog is assigned.
        /// </summary>
        private static LoggingLevels m_LevelToLog;
        /// <summary>
        /// Left unset this is 0, so any existing log file counts as full and is rotated on the next
        /// write.
        /// </summary>
        private static long m_MaxLogSizeInBytes;
        private static long m_MaxAgeOfLogFileArchivesInMinutes;
        private static bool m_LogExceptions;

        /// <summary>
        /// This is the file extension of the archival file to create once the log file has been reached its maximum size.
        /// </summary>
        public static string ArchiveFileExtension
        {
            get { return m_ArchiveFileExtension; }
            set
            {
                // Null or empty values are ignored and the previous extension is kept.
                if (!string.IsNullOrEmpty(value)) m_ArchiveFileExtension = value;
            }
        }

        /// <summary>
        /// The log file to write to.
        /// </summary>
        public static string FilePathToLog
        {
            get { return m_FilePathToLog; }
            set
            {
                // Null or empty values are ignored, leaving the previous path and both derived
                // archive paths unchanged.
                if (string.IsNullOrEmpty(value)) return;
                m_FilePathToLog = value;

                // The archive stem keeps every dot-separated part and adds "_" to the last one,
                // e.g. "C:\logs\app.log" gives "C:\logs\app.log_", and "applog" with no dot gives
                // "applog_".
                String[] pathSplit = m_FilePathToLog.Split('.');
                // The parts of pathSplit hold no dots, so this yields one element and the loop
                // below never runs.
                String[] extensionSplit = pathSplit[pathSplit.Length - 1].Split('.');
                StringBuilder sb = new StringBuilder(extensionSplit[0]);
                StringBuilder name = new StringBuilder();
                for (int i = 1; i < extensionSplit.Length - 1; i++)
                {
                    sb.Append('.');
                    sb.Append(extensionSplit[i]);
                }
                sb.Append("_");
                for (int i = 0; i < pathSplit.Length - 1; i++)
                {
                    name.Append(pathSplit[i]);
                    name.Append('.');
                }
                m_ArchiveFilePath = name.ToString() + sb.ToString();

                // The zip storage folder is only derived for rooted paths; for a relative path it
                // keeps its earlier value.
                if (Path.IsPathRooted(m_FilePathToLog))
                {
                    // Do the path work if the logs are fully qualified paths
                    FileInfo fInfo = new FileInfo(m_FilePathToLog);
                    m_ZipStoragePath = Path.Combine(fInfo.Directory.FullName, ZipArchiveFolder);
                }
            }
        }

        /// <summary>
        /// The maximum logging level to log (for example, if you set this to Information then it will only log
        /// Critical, Error, Warning and Information messages.
        /// </summary>
        public static LoggingLevels LevelToLog
        {
            get { return CLog.m_LevelToLog; }
            set { CLog.m_LevelToLog = value; }
        }

        /// <summary>
        /// Setting this to true will cause the log file to include the callstack of any messages written to the log file.
        /// This has potential performance issues, so leave it as false unless you are really wanting very detailed
        /// log traces.
        /// </summary>
        public static bool LogSourceCodeInfo { get; set; }

        /// <summary>
        /// Once the log file reaches this size it will be archived to another file of format %path%.aspx_%date%,
        /// where %path% is the original file path and %date% is the current date/time to allow the archived logs
        /// to be have unique names.
        /// </summary>
        public static long MaxLogSizeInBytes
        {
            get { return CLog.m_MaxLogSizeInBytes; }
            set { CLog.m_MaxLogSizeInBytes = value; }
        }

        /// <summary>
        /// Max file age for archived logs (in minutes)
        /// </summary>
        public static long MaxAgeOfLogFileArchivesInMinutes
        {
            get { return CLog.m_MaxAgeOfLogFileArchivesInMinutes; }
            set { CLog.m_MaxAgeOfLogFileArchivesInMinutes = value; }
        }

        public static bool LogExceptions
        {
            get { return CLog.m_LogExceptions; }
            set { CLog.m_LogExceptions = value; }
        }

        /// <summary>
        /// Create a zip file from the specified file
        /// </summary>
        /// <param name="pathtoLogFile">the file path of the archive file</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Archive(string pathtoLogFile)
        {
            // The zip name is everything before the first occurrence of ArchiveFileExtension plus
            // "_.zip"; the path must contain the extension, otherwise Substring throws before the
            // try block is reached.
            string zipFileName = pathtoLogFile.Substring(0, pathtoLogFile.IndexOf(ArchiveFileExtension, StringComparison.Ordinal)) + "_.zip";
            string zipFileShortName = Path.GetFileName(zipFileName);
            FastZip fastZip = new FastZip();

            // Any failure in here is swallowed, and Write carries on with the rotation and the new
            // entry regardless.
            try
            {
                // Creates the compressed zipFileName with the original file in it
                fastZip.CreateZip(zipFileName, Path.GetDirectoryName(pathtoLogFile), false, Path.GetFileName(pathtoLogFile));

                // The zip is built next to the source file and moved afterwards, so the storage
                // folder only has to exist at move time.
                if (!Directory.Exists(m_ZipStoragePath))
                {
                    // With a relative FilePathToLog m_ZipStoragePath is never set, so this throws
                    // and the catch leaves the archive unzipped.
                    Directory.CreateDirectory(m_ZipStoragePath);
                }
                File.Move(zipFileName, string.Format("{0}\\{1}", m_ZipStoragePath, zipFileShortName));
                // The source archive is deleted only after the zip has been moved, so a failure
                // above leaves it on disk and it is tried again on a later rotation.
                File.Delete(pathtoLogFile);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This is the main method to write to the log file.
        /// </summary>
        /// <param name="logType">The logging level of this message.</param>
        /// <param name="logMessage">The message to log to file.</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Write(LoggingLevels logType, string logMessage)
        {
            // Passing 2 makes the reported source the code that called this overload rather than
            // this method.
            Write(logType, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }

        /// <summary>
        /// This is the main method to write to the log file.
        /// </summary>
        /// <param name="logType">The logging level of this message.</param>
        /// <param name="logMessage">The message to log to file.</param>
        /// <param name="stackFrameOfMethod">The number of frames in the stack trace to
        /// ask for our source info. Normally you just pass 1 but
        /// if you have wrapper methods that call Write then you'd need to pass 2.</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Write(LoggingLevels logType, string logMessage, int stackFrameOfMethod)
        {
            // Lower numbers are more severe; a message is kept only when its level number is at
            // most LevelToLog.
            if ((int)logType > (int)LevelToLog) return;
            // A missing file skips rotation entirely; the StreamWriter below creates it.
            if (File.Exists(m_FilePathToLog))
            {
                //Get and check file size
                long sz = new System.IO.FileInfo(FilePathToLog).Length;
                long maxsz = m_MaxLogSizeInBytes;
                if (sz >= maxsz)
                {
                    // Old archives are only zipped here, when the live log has reached its size
                    // limit; nothing else triggers it.
                    if (m_FilePathToLog != null)
                    {
                        // Get and check age of log archive
                        string fileDirectory = new FileInfo(m_FilePathToLog).DirectoryName;
                        if (fileDirectory != null)
                        {
                            // Any file in the log's directory ending in ArchiveFileExtension
                            // counts as an archive, whether or not this class produced it.
                            string[] filesArchived = Directory.GetFiles(fileDirectory, "*" + ArchiveFileExtension, SearchOption.TopDirectoryOnly);
                            for (int i = 0; i < filesArchived.Length; i++)
                            {
                                string fileArchived = filesArchived[i];
                                TimeSpan fileCreationDateDiff = (DateTime.Now - File.GetCreationTime(fileArchived));
                                // Age is taken from the file's creation time against local now;
                                // with MaxAgeOfLogFileArchivesInMinutes at 0 every archive is
                                // zipped.
                                if (fileCreationDateDiff.TotalMinutes >= m_MaxAgeOfLogFileArchivesInMinutes &&
                                    !string.Equals(Path.GetFullPath(fileArchived), Path.GetFullPath(m_FilePathToLog), StringComparison.OrdinalIgnoreCase))
                                {
                                    Archive(fileArchived);
                                }
                            }

                        }
                    }

                    DateTime dt = DateTime.Now;
                    if (m_FilePathToLog != null)
                    {
                      string content;
                      // The whole log is read and rewritten between two dashed lines before the
                      // move, so each archive starts and ends with a separator line.
                      using (StreamReader sr = File.OpenText(m_FilePathToLog))
                      {
                        content = sr.ReadToEnd();
                      }
                      using (StreamWriter sw = new StreamWriter(m_FilePathToLog))
                      {
                        sw.WriteLine("------------------------------------------------------");
                        sw.WriteLine(content);
                        sw.WriteLine("------------------------------------------------------");
                        sw.Close();
                      }
                    }
                    // The name is the archive stem, then local time as "dd.MM.yyyy_hh.mm.ss" on a
                    // 12-hour clock without AM/PM, then the unpadded millisecond, then the
                    // extension.
                    string filetoArchive = string.Format("{0}{1}{2}{3}", m_ArchiveFilePath, dt.ToString("dd.MM.yyyy_hh.mm.ss"), dt.Millisecond, ArchiveFileExtension);

                    // If that name already exists the move is skipped, the new entry is appended
                    // to the oversized file, and rotation is tried again on the next write.
                    if (!System.IO.File.Exists(filetoArchive))
                    {
                        System.IO.File.Move(FilePathToLog, filetoArchive);
                    }
                }
            }

            // Each entry reopens the file in append mode as UTF-16, so the file is a run of
            // LogEntry fragments with no root element rather than one XML document.
            using (StreamWriter sw1 = new StreamWriter(FilePathToLog, true, Encoding.Unicode))
            {
                using (XmlTextWriter writerToFile = new XmlTextWriter(sw1)
                {
                    Formatting = Formatting.Indented
                })
                {
                    writerToFile.WriteStartElement("LogEntry");

                    writerToFile.WriteStartElement("LogType");
                    writerToFile.WriteString(logType.ToString());
                    writerToFile.WriteEndElement();

                    writerToFile.WriteStartElement("TimeStamp");
                    // The "s" pattern gives a sortable local time with no offset.
                    writerToFile.WriteString(DateTime.Now.ToString("s"));
                    writerToFile.WriteEndElement();

                    if (LogSourceCodeInfo)
                    {
                        writerToFile.WriteStartElement("SourceCode");
                        StackTrace stackTrace = new StackTrace();
                        // stackFrameOfMethod counts from this Write method, so any extra wrapper
                        // layer needs a larger number.
                        System.Reflection.MethodBase methodThatLogEntryCameFrom = stackTrace.GetFrame(stackFrameOfMethod).GetMethod();
                        // ReflectedType is null for global module methods, which leaves SourceCode
                        // empty.
                        if (methodThatLogEntryCameFrom.ReflectedType != null)
                        {
                            writerToFile.WriteString(methodThatLogEntryCameFrom.ReflectedType.FullName);
                        }
                        writerToFile.WriteEndElement();

                        // This first AmendSubmissionId holds the method signature, and a second
                        // element with the same name follows holding the attribute text.
                        writerToFile.WriteStartElement("AmendSubmissionId");
                        writerToFile.WriteString(methodThatLogEntryCameFrom.ToString());
                        writerToFile.WriteEndElement();

                        object[] attributes = methodThatLogEntryCameFrom.GetCustomAttributes(true);
                        var customText = string.Empty;
                        // The text comes from the first attribute whose serialized XML holds a
                        // string-typed CustomText element; attributes that fail to serialize or
                        // throw are skipped, and the text stays empty if none match.
                        for(var i = 0; i < attributes.Length; i++)
                        {
                          var attribute = attributes[i];
                          try
                          {
                            var serializedAttribute = SerializeObject(attribute);
                            if (serializedAttribute == null) continue;
                            var firstIdx = serializedAttribute.IndexOf("<CustomText xsi:type=\"xsd:string\">", StringComparison.Ordinal);
                            if (firstIdx < 0) continue;
                            var secondIdx = serializedAttribute.IndexOf("</CustomText>", StringComparison.Ordinal);
                            if (secondIdx < 0) continue;
                            customText = serializedAttribute.Substring(firstIdx + "<CustomText xsi:type=\"xsd:string\">".Length, secondIdx - firstIdx - "<CustomText xsi:type=\"xsd:string\">".Length);
                            break;
                          }
                          catch
                          {
                            // Don't care about exceptions in this case.
                          }
                        }
                        writerToFile.WriteStartElement("AmendSubmissionId");
                        writerToFile.WriteString(customText);
                        writerToFile.WriteEndElement();
                    }

                    writerToFile.WriteStartElement("Message");
                    writerToFile.WriteString(logMessage);
                    writerToFile.WriteEndElement();

                    writerToFile.WriteEndElement();
                    // The newline keeps consecutive appended entries on separate lines.
                    writerToFile.WriteWhitespace(Environment.NewLine);
                    writerToFile.Close();
                }
                sw1.Close();
            }
        }

        /// <summary>
        /// Serializes an object into XML format.
        /// </summary>
        /// <param name="pObject">The object to serialize.</param>
        /// <returns>The serialized XML.</returns>
        public static string SerializeObject(object pObject)
        {
            try
            {
                // XmlSerializer needs a public type with a parameterless constructor; otherwise,
                // or when pObject is null, the error goes to the console and null is returned.
                XmlSerializer serializer = new XmlSerializer(pObject.GetType());
                MemoryStream memoryStream = new MemoryStream();
                XmlWriterSettings settings = new XmlWriterSettings
                {
                  Indent = true,
                  OmitXmlDeclaration = true,
                  Encoding = Encoding.UTF8
                };

                // Fix to StringWriter Encoding issue described in http://stackoverflow.com/questions/5653532/is-there-a-way-to-make-a-stringwriter-use-utf-16
                XmlWriter writer = XmlWriter.Create(memoryStream, settings);

                serializer.Serialize(writer, pObject);
                // This decodes with the same UTF-8 encoding the writer was given.
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        /// <summary>
        /// This is a wrapper method for Write that writes a critical log message. You could use this or the full version.
        /// </summary>
        /// <param name="logMessage">The message to log to file.</param>
        public static void WriteCritical(string logMessage)
        {
            Write(LoggingLevels.Critical, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }

        /// <summary>
        /// This is a wrapper method for Write that writes an error log message. You could use this or the full version.
        /// </summary>
        /// <param name="logMessage">The message to log to file.</param>
        public static void WriteError(string logMessage)
        {
            Write(LoggingLevels.Error, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }

        /// <summary>
        /// This is a wrapper method for Write that writes a warning log message. You could use this or the full version.
        /// </summary>
        /// <param name="logMessage">The message to log to file.</param>
        public static void WriteWarning(string logMessage)
        {
            Write(LoggingLevels.Warning, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }

        /// <summary>
        /// This is a wrapper method for Write that writes an informational log message. You could use this or the full version.
        /// </summary>
        /// <param name="logMessage">The message to log to file.</param>
        public static void WriteInformation(string logMessage)
        {
            Write(LoggingLevels.Information, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }
        /// <summary>
        /// This is a wrapper method for Write that writes an debugging log message. You could use this or the full version.
        /// </summary>
        /// <param name="logMessage">The message to log to file.</param>
        public static void WriteDebug(string logMessage)
        {
            Write(LoggingLevels.Debug, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
        }

        /// <summary>
        /// This is a wrapper method for Write that writes a critical log message along with an exception trace. You could
        /// use this or the full version.
        /// </summary>
        /// <param name="logMessage">The message to log to file.</param>
        /// <param name="ex">An exception to log.</param>
        public static void WriteCritical(string logMessage, Exception ex)
        {
            if (LogExceptions)
            {
                // The exception text is appended straight after the message; with LogExceptions
                // off the exception is dropped and only the message is written.
                Write(LoggingLevels.Critical, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                Write(LoggingLevels.Critical, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        /// <summary>
        /// This is a wrapper method for Write that writes an error log message along with an exception trace. You could
        /// use this or the full version.
        /// </summary>
        /// <param name="logMessage">The message to log to file.</param>
        /// <param name="ex">An exception to log.</param>
        public static void WriteError(string logMessage, Exception ex)
        {
            if (LogExceptions)
            {
                Write(LoggingLevels.Error, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                Write(LoggingLevels.Error, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        /// <summary>
        /// This is a wrapper method for Write that writes a warning log message message along with an exception trace. You could
        /// use this or the full version.
        /// </summary>
        /// <param name="logMessage">The message to log to file.</param>
        /// <param name="ex">An exception to log.</param>
        public static void WriteWarning(string logMessage, Exception ex)
        {
            if (LogExceptions)
            {
                Write(LoggingLevels.Warning, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                Write(LoggingLevels.Warning, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        /// <summary>
        /// This is a wrapper method for Write that writes an informational log message message along with an exception trace. You could
        /// use this or the full version.
        /// </summary>
        /// <param name="logMessage">The message to log to file.</param>
        /// <param name="ex">An exception to log.</param>
        public static void WriteInformation(string logMessage, Exception ex)
        {
            if (LogExceptions)
            {
                Write(LoggingLevels.Information, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                Write(LoggingLevels.Information, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }

        }

        /// <summary>
        /// This is a wrapper method for Write that writes a debugging log message message along with an exception trace. You could
        /// use this or the full version.
        /// </summary>
        /// <param name="logMessage">The message to log to file.</param>
        /// <param name="ex">An exception to log.</param>
        public static void WriteDebug(string logMessage, Exception ex)
        {
            if (LogExceptions)
            {
                Write(LoggingLevels.Debug, logMessage + PrepareExceptionForLogging(ex), STACK_FRAME_FOR_WRAPPER_METHOD);
            }
            else
            {
                Write(LoggingLevels.Debug, logMessage, STACK_FRAME_FOR_WRAPPER_METHOD);
            }
        }

        /// <summary>
        /// Only the type and message of the exception and each inner one are listed, outermost
        /// first, with no separator, e.g. "Error, System.Exception: outerError,
        /// System.IO.IOException: inner"; ex must not be null.
        /// </summary>
        private static string PrepareExceptionForLogging(Exception ex)
        {
            var sb = new StringBuilder(string.Format("Error, {0}: {1}", ex.GetType(), ex.Message));
            ex = ex.InnerException;
            while (ex != null)
            {
                sb.AppendFormat("Error, {0}: {1}", ex.GetType(), ex.Message);
                ex = ex.InnerException;
            }

            return sb.ToString();
        }

        /// <summary>
        /// This is the various message types that you may write.
        /// </summary>
        public enum LoggingLevels
        {
            /// <summary>
            /// This is for critical messages. You should write to this log for your most higher level messages that
            /// may result in processes exiting due to errors or if you truly want these logs to end up in STDERR.
            /// </summary>
            Critical = 1,

            /// <summary>
            /// This is for error messages. You should write to this log for lower level messages that may not result
            /// in processes exiting due to errors nor would you typically write these to STDERR.
            /// </summary>
            Error = 2,

            /// <summary>
            /// This is for warning messages. You should write to this log for messages that relate to potential errors.
            /// </summary>
            Warning = 3,

            /// <summary>
            /// This is for informational messages. You should write to this log for status messages rather than
            /// exceptions.
            /// </summary>
            Information = 4,
            /// <summary>
            /// This is for debugging messages.
            /// </summary>
            Debug = 5
        }

    }
}
