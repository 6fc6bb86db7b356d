namespace Surpass.BusinessLogic.Marking.Results.Model
{
    public class OptionsResultModel : BaseOptionModel
    {
        /// <summary>
        /// Null when the option carries no weighted mark.
        /// </summary>
        public int? WeightedMark { get; set; }
        public bool? RequiresExtraInfo { get; set; }
        public string ExtraInfoLabel { get; set; }
        public string ExtraInfo { get; set; }

        //Specifies if the option is an exclusive option i.e. "none" "all" "none of the above" that are separated from the other options.
        public bool ExclusiveOption { get; set; }
    }
}
