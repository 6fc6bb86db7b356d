/*
 * Kills every running process named notepad, then empties the Notepad package's LocalState folder
 * under local application data, deleting its files first and then its subfolders recursively. No
 * exception escapes. Each file or folder that cannot be deleted adds a message to the returned
 * list, and any other exception adds one general message. A process that cannot be killed is only
 * logged and is not reported in the list. An empty list means that nothing failed or that the
 * folder did not exist.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.IO;
using SecureClient.Common;

namespace ZALNOLIA.Surpass.SecureClient.Utility
{
    public static class NotepadCacheManager
    {
        /// <summary>
        /// The logger is optional; when it is null, exceptions are not logged, though the list
        /// still reports them where noted.
        /// </summary>
        public static List<string> DeleteNotepadCache(ILogger logger = null)
        {
            List<string> errorMessages = new List<string>();
            try
            {
                Process[] processes = Process.GetProcessesByName("notepad");
                for (int i = 0; i < processes.Length; ++i)
                {
                    Process process = processes[i];
                    try
                    {
                        // HasExited can throw for a process this user cannot inspect; the catch
                        // below logs that and moves on to the next process.
                        bool isExist = !process.HasExited;
                        if (isExist)
                        {
                            process.Kill();
                            // Waits up to 30 seconds (1000 * 30 ms) for each killed process to end
                            // before moving on.
                            process.WaitForExit(1000 * 30);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger?.LogException(ex, nameof(NotepadCacheManager), nameof(DeleteNotepadCache));
                    }
                }

                var cachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Packages\Microsoft.WindowsNotepad_8wekyb3d8bbwe\LocalState");

                if (!Directory.Exists(cachePath))
                {
                    return errorMessages;
                }
                // Pauses a fixed 5 seconds before deleting, even when nothing was killed, so that
                // files held by the processes just killed are more likely to be released.
                Thread.Sleep(1000 * 5);
                DirectoryInfo directoryInfo = new DirectoryInfo(cachePath);
                FileInfo[] fileInfos = directoryInfo.GetFiles();
                for (int j = 0; j < fileInfos.Length; ++j)
                {
                    FileInfo fileInfo = fileInfos[j];
                    try
                    {
                        fileInfo.Delete();
                    }
                    catch (Exception ex)
                    {
                        // Keeps the file name and exception message for the caller, and one
                        // failing file does not stop deletion of the rest.
                        string exceptionMessage = $"Exception while delete {fileInfo.Name}: {ex.Message}";
                        logger?.LogException(ex, nameof(NotepadCacheManager), nameof(DeleteNotepadCache));
                        errorMessages.Add(exceptionMessage);
                    }
                }

                DirectoryInfo[] directories = directoryInfo.GetDirectories();
                for (int k = 0; k < directories.Length; ++k)
                {
                    DirectoryInfo subDirectory = directories[k];
                    try
                    {
                        // Passing true deletes the subfolder together with all of its contents.
                        subDirectory.Delete(true);
                    }
                    catch (Exception ex)
                    {
                        var exceptionMessage = $"Exception while recursive delete {subDirectory.Name}: {ex.Message}";
                        logger?.LogException(ex, nameof(NotepadCacheManager), nameof(DeleteNotepadCache));
                        errorMessages.Add(exceptionMessage);
                    }
                }
            }
            catch(Exception ex)
            {
                logger?.LogException(ex, nameof(NotepadCacheManager), nameof(DeleteNotepadCache));
                errorMessages.Add($"Exception deleting notepad app cache: {ex.Message}");
            }
            return errorMessages;            
        }
    }
}
