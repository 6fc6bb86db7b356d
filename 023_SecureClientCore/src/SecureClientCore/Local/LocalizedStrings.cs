using System.Collections.Generic;

namespace SecureClientCore.Local
{
    /// <summary>
    /// The local exam's strings, looked up by their numeric key (CLocalExam and its score boundaries). The values are
    /// the ones the running code needs under each key: the structure's names (as the HTML structure and 007's
    /// marker read them) and the log texts. A key with no value is returned as it is.
    /// </summary>
    internal static class LocalizedStrings
    {
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>
        {
            // Processes log banner (cleanTempFiles).
            { "1103", "Running attachment processes" },
            { "1181", "CLocalExam" },

            // PrepareItem: the structure's item by id, and the id of the group it belongs to.
            { "1176", "//Item[@ID='" },
            { "1175", "surpassGroupID" },
            { "1177", "Item " },
            { "1174", " could not be found in the local store" },
            { "1128", "CLocalExam" },
            { "1118", "PrepareItem" },

            // GetSectionsWithMarkedOutcome: sections with a non-empty outcome.
            { "1173", "section" },
            { "1172", "outcome" },

            // Score boundaries.
            { "1789", "lt" },
            { "1788", "showScoreBoundaryColumn" },
            { "1787", "1" },
            { "1786", ".//score[@higherBoundarySet='1']" },
            { "1785", ".//score[@higherBoundarySet='0']" },
            { "1781", "higherBoundarySet" },
            { "1780", "1" },
            { "1782", "ScoreBoundariesController" },
            { "1732", "Score boundary calculation setup error" },
            { "1107", "ScoreBoundariesController" },
        };

        public static string TranslateString(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : key;
        }
    }

    /// <summary>
    /// Codes logged by the score boundaries.
    /// </summary>
    internal enum CCodes
    {
        SCBCCS001 = 1
    }
}
