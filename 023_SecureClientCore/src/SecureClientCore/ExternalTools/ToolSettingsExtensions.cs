/*
 * Returns the file name of the model's first selected content item. It returns an empty string for
 * writing and question asset tools, or when no item is selected.
 */
using System.Linq;

namespace SecureClientCore.ExternalTools
{
    public static class ToolSettingsExtensions
    {
        public static string GetFileName(this ToolSettings settings)
        {
            if (settings.ToolType == ToolType.WritingTool || settings.ToolType == ToolType.QuestionsAssetTool)
                return string.Empty;

            var content = settings.Model.Content.FirstOrDefault(a => a.Selected == true);

            if (content is null)
                return string.Empty;

            return content.FileName;
        }
    }
}
