/*
 * Declares the close-value steps of the result data builder; each returns the builder for
 * chaining.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.ResultBuilder
{
    internal interface ICloseValueResultDataDocBuilder
    {
        ResultDataDocBuilder WithUpdateOriginalCloseValue();

        ResultDataDocBuilder WithOriginalCloseValueAsTrue();

        ResultDataDocBuilder WithCloseValueAsTrue();
    }
}
