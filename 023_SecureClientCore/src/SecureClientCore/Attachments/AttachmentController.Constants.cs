using System.Collections.Generic;

namespace SecureClientCore.Attachments
{
    public partial class AttachmentController
    {
        /// <summary>
        /// Opens a file a candidate attached through a file input, read only (review).
        /// </summary>
        public void OpenAttachmentForFileInputReadonly(string filePath)
        {
            OpenAttachmentReadonly(filePath);
        }

        /// <summary>
        /// Opens a file a candidate attached through a file input, for editing.
        /// </summary>
        public void OpenAttachmentForFileInputReadWrite(string filePath)
        {
            OpenAttachment(filePath, null);
        }

        /// <summary>
        /// The controller's texts, under the keys it looks them up by.
        /// </summary>
        private static class Constants
        {
            public static readonly IReadOnlyDictionary<string, string> Strings = new Dictionary<string, string>
            {
                // no program for a file without an extension / for the extension {0}
                { "93616", "No program is registered to open this file, so it cannot be opened." },
                { "93635", "No program is registered to open {0} files, so the file cannot be opened." },
                // the Ctrl key was down while the attachment {0} was opening
                { "93549", "The attachment was not opened with {0} because the Ctrl key was pressed." },
                { "243229", "The program {0} could not be started to open the attachment." },
                // {0}: the name of the program that is missing
                { "243231", "{0} is not installed, so the attachment cannot be opened." },
                { "243250", "The attachment could not be opened with {0}: {1}" },
                // the player's arguments for the file {0}
                { "243149", "\"{0}\" --play-and-exit" },
                // the language of the error texts shown to the candidate
                { "235715", "en" },
                { "235714", "Could not open the attachment with {0} (error {1}): {2}" },
                { "235725", "Error {0}: {1}" },
                { "238243", "The process of the attachment {0} has exited: it is opened again." }
            };
        }
    }
}
