/*
 * Works out the folder where a given exam item's work is stored. It scans every group in every
 * section of the current exam, counting groups that contain an essay and, for the matching item,
 * recording its section and 1-based group number. The base folder comes from the command-line file
 * path or, when that is null, a download-path constant. A subfolder is added only when the item
 * was found and the exam has more than one essay group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Model.ExamStructure;
using SecureClientCore.Utility.Items;

namespace SecureClientCore.Utility {
    public class ItemWorkspaceManager : IItemWorkspaceManager {
        /// <summary>
        /// Characters stripped from generated folder names: / : * ? " \ &lt; &gt; |.
        /// </summary>
        private const string InvalidSymbols = @"[\/:*?""\\<>|]";
        private readonly ICommandLineArgs _commandLineArgs;
        private readonly IExamStructureStorage _examStructureStorage;
        private readonly IConstants _constants;

        public ItemWorkspaceManager(ICommandLineArgs commandLineArgs, IExamStructureStorage examStructureStorage, IConstants constants) {
            _commandLineArgs = commandLineArgs;
            _constants = constants;
            _examStructureStorage = examStructureStorage;
        }
        public string GetItemWorkspacePath(string itemId) {
            Section itemSection = null;
            BaseItem item = null;
            var groupNumber = 0;
            var essayGroupCount = 0;

            foreach (var section in _examStructureStorage.CurrentExam.Sections) {
                var groups = section.Groups.ToArray();
                for (var index = 0; index < groups.Length; index++) {
                    var group = groups[index];
                    var hasEssay = false;
                    foreach (var baseItem in group.Items.Values) {
                        if (baseItem.ComponentType == ComponentType.Essay)
                            hasEssay = true;
                        if (itemId == baseItem.ItemId) {
                            itemSection = section;
                            item = baseItem;
                            // Numbering skips groups made only of information pages; for groups
                            // [info-only, A, B], an item in B gets 2. A group absent from the
                            // filtered list gives IndexOf -1, so 0.
                            groupNumber = section.Groups
                                .Where(g => g.Items.Values.Any(e => e.Type != ItemType.InformationPage))
                                .ToList()
                                .IndexOf(group) + 1;
                        }
                    }
                    // The count spans all sections, not just the item's own section.
                    if (hasEssay)
                        essayGroupCount++;
                }
            }

            var parentFolder = _commandLineArgs.Filepath ?? _constants.CHROMIUM_DOWNLOAD_PATH;
            var directoryPath = parentFolder;

            if (item != null && essayGroupCount > 1) {
                var list = new List<string>();
                // Section id and name prefix the folder only when the exam has several sections,
                // keeping group numbers from different sections apart.
                if (_examStructureStorage.CurrentExam.Sections.Count > 1) {
                    list.Add(itemSection.Id);
                    list.Add(itemSection.Name);
                }
                // Example: section "S1" named "Part A", group 2 gives "S1_Part A_ER2"; with a
                // single section it is just "ER2".
                list.Add("ER" + groupNumber);
                var regex = new Regex(InvalidSymbols);
                var folderName = regex.Replace(string.Join("_", list), "");
                directoryPath = System.IO.Path.Combine(parentFolder, folderName);
            }
            return directoryPath;
        }


    }
}
