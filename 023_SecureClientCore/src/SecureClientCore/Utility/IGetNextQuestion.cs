/*
 * Picks the next question from the current one and the candidate's responses, and exposes its
 * section id and upcoming items.
 */
using System.Collections.Generic;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Model.UserResponses.Interfaces;

namespace SecureClientCore.Utility
{
    public interface IGetNextQuestion
    {
        string GetNextQuestion(string currentQuestion, IItemResponse candidateResponses);
        int SectionId { get; }
        IEnumerable<NextItem> NextItems { get; }
    }
}
