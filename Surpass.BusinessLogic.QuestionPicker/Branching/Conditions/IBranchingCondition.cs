/*
 * Contract for deciding whether a condition string holds for a given input; TInput is
 * contravariant.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Branching.Conditions
{
    internal interface IBranchingCondition<in TInput>
    {
        bool IsSatisfied(string conditionString, TInput input);
    }
}
