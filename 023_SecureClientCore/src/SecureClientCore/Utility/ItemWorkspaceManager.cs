/*
 * Builds the folder path where an exam item's workspace files go. It scans the current exam's
 * sections and groups, finding the item and counting groups that hold a RichTextTool item. It
 * starts from the command-line file path, or CHROMIUM_DOWNLOAD_PATH when that is null. Section and
 * group folder names are appended only when the item is found and more than one such group exists.
 */
#region

using SecureClientCore.CommandLineArgs;
using SecureClientCore.Enums;
using SecureClientCore.Model.ExamStructure;
using SecureClientCore.Utility.Items;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

#endregion

namespace SecureClientCore.Utility
{
    public class ItemWorkspaceManager : IItemWorkspaceManager
    {
        #region COMMANDS

        /// <summary>
        /// Regex character class of characters removed from the joined folder name before it is
        /// combined with the base path.
        /// </summary>
        private const string InvalidSymbols = @"[\/:*?""\\<>|]";

        public ItemWorkspaceManager(ICommandLineArgs commandLineArgs, IExamStructureStorage examStructureStorage,
            IConstants constants)
        {
            _commandLineArgs = commandLineArgs;
            _examStructureStorage = examStructureStorage;
            _constants = constants;
        }

        #endregion

        #region FIELDS

        private readonly ICommandLineArgs _commandLineArgs;
        private readonly IExamStructureStorage _examStructureStorage;
        private readonly IConstants _constants;

        #endregion

        #region INTERFACE METHODS

        public string GetItemWorkspacePath(string itemId)
        {
            BaseItem item = null;
            Section section = null;
            var itemIndex = 0;
            // 1-based position of the item's group among its section's groups that hold any
            // non-Item component; stays 0 when the item is not found.
            var groupCount = 0;
            foreach (var sec in _examStructureStorage.CurrentExam.Sections)
            {
                var groups = sec.Groups.ToArray();
                for (var j = 0; j < groups.Length; j++)
                {
                    var group = groups[j];
                    var containsWordProcessingQuestion = false;
                    foreach (var it in group.Items.Values)
                    {
                        if (it.ComponentType == ComponentType.RichTextTool)
                        {
                            containsWordProcessingQuestion = true;
                        }

                        if (itemId == it.ItemId)
                        {
                            section = sec;
                            item = it;
                            // If the id occurs more than once, the last match wins. A group
                            // missing from the filtered list gives IndexOf -1, so groupCount
                            // becomes 0.
                            groupCount = sec.Groups.Where(a => a.Items.Values.Any(groupItem => groupItem.ComponentType != ComponentType.Item)).ToList().IndexOf(group) + 1;
                        }
                    }

                    // itemIndex counts RichTextTool groups across every section, not just the
                    // item's section.
                    if (containsWordProcessingQuestion)
                    {
                        itemIndex += 1;
                    }
                }
            }

            var itemWorkspace = _commandLineArgs.Filepath ?? _constants.CHROMIUM_DOWNLOAD_PATH;

            // With one or no RichTextTool groups, the base path is returned unchanged, e.g. a
            // single word-processing group never gets a "Group 1" folder.
            if (item != null && itemIndex > 1)
            {
                var path = new List<string>();

                // Section id and name are included only when the exam has several sections.
                if (_examStructureStorage.CurrentExam.Sections.Count > 1)
                {
                    path.Add(section.Id);
                    path.Add(section.Name);
                }

                path.Add("Group " + groupCount);

                var rgx = new Regex(InvalidSymbols);
                var folder = rgx.Replace(string.Join(@"\", path), "");
                itemWorkspace = Path.Combine(itemWorkspace, folder);
            }
            return itemWorkspace;
        }


        #endregion
    }
}
