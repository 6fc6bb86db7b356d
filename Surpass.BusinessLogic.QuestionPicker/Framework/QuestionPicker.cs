using System;
using System.Threading.Tasks;
using Surpass.BusinessLogic.QuestionPicker.Framework.Factory;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Model.UserResponses.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Framework
{
  /// <summary>
  ///   QuestionPicker Core Implementation
  /// </summary>
  public class QuestionPicker : IQuestionPicker
  {
    /// <summary>
    /// Builds the controller that matches each exam section.
    /// </summary>
    private readonly IQuestionPickerFactory m_questionPickerFactory;

    /// <summary>
    ///   QuestionPicker Core Constructor
    /// </summary>
    public QuestionPicker()
    {
      // The public constructor always uses the default factory; the internal one lets a different
      // factory be passed in.
      m_questionPickerFactory = new QuestionPickerFactory();
    }

    /// <summary>
    ///   QuestionPicker Core Constructor
    /// </summary>
    /// <param name="questionPickerFactory"></param>
    internal QuestionPicker(IQuestionPickerFactory questionPickerFactory)
    {
      m_questionPickerFactory = questionPickerFactory;
    }

    /// <summary>
    ///   Interface method exposed to the CAT Engine and TDS.
    ///   The method returns the next items for the exam section being taken by the student.
    ///   The next item returned could be a single item or an item group.
    /// </summary>
    /// <typeparam name="TAdditionalData">Additional data required by the algorithm controller to select the next Item.</typeparam>
    /// <param name="examSection">Exam section for which next item needs to be determined.</param>
    /// <param name="itemResponses">User's item responses for answered/previously taken question(s).</param>
    /// <param name="additionalData">Additional Data needed for question picker service.</param>
    /// <returns>IQuestionPickerResponse Interface.</returns>
    public IQuestionPickerResponse GetNextItem<TAdditionalData>(IExamSection examSection, IItemResponse itemResponses, TAdditionalData additionalData)
    {
      // The section picks the algorithm, so it is required; the responses and additional data are
      // passed on unchecked.
      if (examSection == null)
      {
        throw new ArgumentNullException(nameof(examSection));
      }

      // A new controller is made for every call, so nothing is kept between requests.
      var questionPickerService = m_questionPickerFactory.CreateQuestionPicker(examSection);

      // Call the concrete GetNextItem<T> algorithm controller service and return the response
      return questionPickerService.GetNextItem(itemResponses, additionalData);
    }


    /// <summary>
    /// Same as GetNextItem, but uses the controller's own async version when it has one.
    /// </summary>
    public Task<IQuestionPickerResponse> GetNextItemAsync<TAdditionalData>(IExamSection examSection, IItemResponse itemResponses, TAdditionalData additionalData)
    {

      if (examSection == null)
      {
        throw new ArgumentNullException(nameof(examSection));
      }

      var questionPickerService = m_questionPickerFactory.CreateQuestionPicker(examSection);

      if (questionPickerService is IAsyncQuestionPickerService asyncQuestionPicker)
      {
        return asyncQuestionPicker.GetNextItemAsync(itemResponses, additionalData);
      }

      // Controllers that are only synchronous run on the calling thread and their result is
      // wrapped in a finished task.
      return Task.FromResult(questionPickerService.GetNextItem(itemResponses, additionalData));
    }
  }
}
