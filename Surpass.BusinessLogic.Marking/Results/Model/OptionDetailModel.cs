/*
 * Identifies one option by its integer Id.
 */
namespace Surpass.BusinessLogic.Marking.Results.Model
{
    public class OptionDetailModel
    {
        public int Id { get; set; }
    }
}
