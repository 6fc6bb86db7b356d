/*
 * Holds a candidate's free-text answer as a single string.
 */
namespace Surpass.BusinessLogic.Marking.Results.Model
{
    public class ItemResponseEssayModel
    {
        public string UserAnswer { get; set; }
    }
}
