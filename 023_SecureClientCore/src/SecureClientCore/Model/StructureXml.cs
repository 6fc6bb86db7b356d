using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace SecureClientCore.Model
{
    /// <summary>
    /// The XPath constants start with "//", so they match at any depth and can return more than one
    /// node. A candidateBreakStyle of '0' selects the scheduled break and '1' the unscheduled one,
    /// as stored in CandidateBreak.CandidateBreakStyle.
    /// </summary>
    internal class StructureXml
    {
        #region PATHS

        /// <summary>
        /// XPath to select the "totalBreakTimeUsed" node for a scheduled break structure xml node
        /// </summary>
        public const string PATH_SCHEDULED_TOTAL_BREAK_TIME_USED = "//candidateBreak[candidateBreakStyle='0']/totalBreakTimeUsed";

        /// <summary>
        /// XPath to select the "totalBreakTimeUsed" node for an unscheduled break structure xml node
        /// </summary>
        public const string PATH_UNSCHEDULED_TOTAL_BREAK_TIME_USED = "//candidateBreak[candidateBreakStyle='1']/totalBreakTimeUsed";

        /// <summary>
        /// XPath to select the "candidateBreakStateId" node for a structure xml node
        /// </summary>
        public const string PATH_CANDIDATE_BREAK_STATE_ID = "//candidateBreakStateId";

        //NODE NAMES
        /// <summary>
        /// Name of node containing the ID of the candidate break state at the time the structureXml was created or updated after
        /// the break has been taken
        /// </summary>
        public const string NODE_CANDIDATE_BREAK_STATE_ID = "candidateBreakStateId";

        #endregion
    }
}
