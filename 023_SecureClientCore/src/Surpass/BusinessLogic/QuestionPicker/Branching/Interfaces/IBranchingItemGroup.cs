namespace Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces
{
    /// <summary>
    ///
    ///     The member to associate to the branching rule
    /// </summary>
    internal interface IBranchingItemGroup
    {
        /// <summary>
        ///     Id of item associated to the branching rule
        /// </summary>
        string ItemId { get; set; }
    }
}
