using Surpass.BusinessLogic.Marking.PageMarking.Model;

namespace Surpass.BusinessLogic.Marking.Results.Model
{
    /// <summary>
    /// Every result defaults to Question; subclasses set another type in their own constructors,
    /// which run after this one.
    /// </summary>
    public abstract class BaseResultModel
    {
        public BaseResultModel()
        {
            //Set EItemType because we need this in order to parse the XML in case the Q is either a MRQ or MCQ
            Type = EItemType.Question;
        }
        public decimal UserMark { get; set; }

        public decimal Weighting { get; set; }

        public string Id { get; set; }

        public bool Attempted { get; set; }

        /// <summary>
        /// A double, unlike the decimal UserMark, so the two values may not compare exactly.
        /// </summary>
        public double AwardedMark { get; set; }

        public EItemType Type { get; set; }
    }
}
