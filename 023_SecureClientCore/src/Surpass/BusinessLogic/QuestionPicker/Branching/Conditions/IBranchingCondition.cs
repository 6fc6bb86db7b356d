/*
 * Tests whether a TInput value satisfies an expression template.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Branching.Conditions
{
    internal interface IBranchingCondition<TInput>
    {
        bool IsSatisfied(string expressionTemplate, TInput value);
    }
}
