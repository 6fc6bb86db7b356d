using System.Collections.Generic;
using Surpass.BusinessLogic.Marking.PageMarking.Model;

namespace Surpass.BusinessLogic.Marking.Results.Model
{
    /// <summary>
    /// Survey results that record the options, statements and selections shown to the candidate.
    /// </summary>
    public class LikertResultModel : BaseResultModel
    {
        public LikertResultModel()
        {
            Type = EItemType.Survey;
        }
        public List<LikertOption> Options { get; set; }
        public List<LikertStatement> Statements { get; set; }
        public List<LikertSelection> Selections { get; set; }
    }

    public class LikertOption
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }

    //Statements are required so we can recreate what the user was shown for XML and HTML review screen rendering
    public class LikertStatement
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }

    //selections
    public class LikertSelection
    {
        public int OptionId { get; set; }
        /// <summary>
        /// Nullable, so a selection may not be tied to any statement.
        /// </summary>
        public int? StatementId { get; set; }
    }
}
