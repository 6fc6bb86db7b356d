using System.Linq;
using SecureClientCore.Enums;

namespace SecureClientCore.ExternalTools
{
    /// <summary>
    /// Extension methods for <see cref="ToolSettings"/>.
    /// </summary>
    public static class ToolSettingsExtensions
    {
        /// <summary>
        /// Gets the file name of the selected file for the active settings. If no settings is active returns an empty string.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>Ttem name of the selected settings</returns>
        public static string GetFileName(this ToolSettings settings)
        {
            // Glossary and None tools have no file selection, so they yield an empty string.
            if (settings.ToolType == ToolType.Glossary || settings.ToolType == ToolType.None)
            {
                return string.Empty;
            }

            // If several items are marked selected, the first one wins. With none selected, the
            // result is an empty string.
            var selectedFile = settings.Model.Content.FirstOrDefault(a => a.Selected == true);

            if (selectedFile == null)
            {
                return string.Empty;
            }

            return selectedFile.FileName;
        }
    }
}
