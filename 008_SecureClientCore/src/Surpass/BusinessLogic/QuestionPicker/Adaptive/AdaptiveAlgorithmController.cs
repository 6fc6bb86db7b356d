using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Infrastructure;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Validators;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Model.UserResponses.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive
{
    /// <summary>
    /// The Adaptive Algorithm Controller is used to invoke the adaptive selection
    /// algorithm
    /// </summary>
    internal class AdaptiveAlgorithmController : IAsyncQuestionPickerService, IQuestionPickerService
    {
        /// <summary>
        /// Used for every call from both the sync and async paths.
        /// </summary>
        private readonly IExternalAdaptiveServiceCommunication m_service;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="service">The concrete service communication class</param>
        internal AdaptiveAlgorithmController(IExternalAdaptiveServiceCommunication service)
        {
            // A null service argument falls back to the default implementation, so this field is
            // never null.
            m_service = service ?? new ExternalAdaptiveServiceCommunication();
        }

        /// <summary>
        /// Calculates and returns the next item using the external adaptive algorithm
        /// source. Returns a <see cref="QuestionPickerResponse"/> containing
        /// information from the call to the adaptive API
        /// </summary>
        /// <typeparam name="TAdditionalData">The additional data type of
        /// <see cref="ExternalAdaptiveRequest" /></typeparam>
        /// <param name="itemResponse">The item responses</param>
        /// <param name="additionalData">A <see cref="ExternalAdaptiveRequest"/> representing
        /// values required by the adaptive algorithm to select an item</param>
        /// <exception cref="ArgumentNullException">The additional data argument is null</exception>
        /// <exception cref="ArgumentException">Thrown if the additional data argument does not return
        /// a value</exception>
        /// <returns>The model containing the next item response information
        /// returned from the adaptive API</returns>
        public IQuestionPickerResponse GetNextItem<TAdditionalData>(IItemResponse itemResponse, 
            TAdditionalData additionalData)
        {
            // Checked before the cast so that a null argument is reported as ArgumentNullException
            // rather than the ArgumentException below.
            if(additionalData == null) throw new ArgumentNullException(nameof(additionalData));

            // Any other type gives null here and is rejected with the same ArgumentException as a
            // request that fails validation.
            var request = additionalData as ExternalAdaptiveRequest;
            if (request == null || !request.IsValid()) 
                throw new ArgumentException("Invalid adaptive next item data", nameof(additionalData));

            var externalAdaptiveResponse = m_service.GetNextItem(request.Source, request.RequestModel);

            // If the service returns no response model, the caller gets null rather than a
            // response carrying errors.
            return externalAdaptiveResponse != null ? buildResponse(externalAdaptiveResponse) : default;
        }

        /// <summary>
        /// Builds the response model from the response model of the external API call
        /// </summary>
        /// <param name="responseModel">The response model returned from the external API call</param>
        /// <returns>The model containing the next item response information
        /// returned from the adaptive API</returns>
        private static QuestionPickerResponse buildResponse(ResponseModel<ExternalAdaptiveResponse> responseModel)
        {
            var response = new QuestionPickerResponse();

            // Held back until the API errors are copied, so that it always ends up last in the
            // error list.
            QuestionPickerError questionPickerError = null;
            
            var externalAdaptiveResponse = responseModel.Response;

            // When the API returns only errors, the item and algorithm fields are left as
            // constructed and just the errors are filled in.
            if (externalAdaptiveResponse != null)
            {
                // Always a non-null list, even when the API sends no items, so consumers can check
                // the count without a null check.
                var items = new List<NextItem>();
                if (externalAdaptiveResponse.NextItem != null && externalAdaptiveResponse.NextItem.Any())
                {
                    items.AddRange(externalAdaptiveResponse.NextItem.Select(item => new NextItem
                    {
                        ItemId = item.Id,
                        Name = item.Name,
                        ItemType = item.ItemType,
                        MarkingType = item.MarkingType,
                        QuestionType = item.QuestionType,
                        TotalMark = item.TotalMark,
                        Version = item.Version,
                        Language = item.Language
                    }));
                }

                IAlgorithmResponse algorithmResponse = null;
                if (externalAdaptiveResponse.AlgorithmResponse != null)
                {
                    algorithmResponse = new AdaptiveAlgorithmResponse
                    {
                        AbilityEstimate = externalAdaptiveResponse.AlgorithmResponse.AbilityEstimate,
                        StandardError = externalAdaptiveResponse.AlgorithmResponse.StandardError,
                        StatusCode = externalAdaptiveResponse.AlgorithmResponse.StatusCode
                    };
                }

                response.NextItems = items;
                response.AlgorithmResponse = algorithmResponse;
                response.IsEndOfSection = externalAdaptiveResponse.StopTestDelivery;
                // True whenever at least one item came back, including a single item; false for an
                // empty selection.
                response.IsItemGroup = items.Count > 0;
                if (externalAdaptiveResponse.CriticalError)
                {
                    // Uses -1 when the API gave no algorithm response, so the error still has a
                    // code.
                    var code = externalAdaptiveResponse.AlgorithmResponse?.StatusCode ?? -1;
                    questionPickerError = new QuestionPickerError
                    {
                        ErrorCode = code,
                        Message = $"Critical Error of unknown type with a status code of {code} " +
                                  $"has occurred."
                    };
                }
            }

            // The API errors replace whatever error list the response started with.
            if (responseModel.Errors != null)
            {
                response.Errors = responseModel.Errors.Select(error => new QuestionPickerError
                {
                    ErrorCode = error.ErrorCode,
                    Message = error.Message
                }).ToList();
            }

            if (questionPickerError != null)
            {
                var errors = new List<QuestionPickerError> { questionPickerError };
                // If there were no API errors, the single critical error becomes the whole list;
                // otherwise it is appended after them.
                response.Errors = response.Errors?.Concat(errors) ?? errors;
            }

            return response;
        }

        /// <summary>
        /// Calculates and returns the next item using the external adaptive algorithm
        /// source
        /// </summary>
        /// <typeparam name="TAdditionalData">The additional data type of
        /// <see cref="ExternalAdaptiveRequest" /></typeparam>
        /// <param name="itemResponse">The item responses</param>
        /// <param name="additionalData">A <see cref="ExternalAdaptiveRequest"/> representing
        /// values required by the adaptive algorithm to select an item.</param>
        /// <exception cref="ArgumentException">Thrown if the additional data argument does not return
        /// a value</exception>
        /// <returns>The model containing the next item response information
        /// returned from the adaptive API</returns>
        public async Task<IQuestionPickerResponse> GetNextItemAsync<TAdditionalData>(
            IItemResponse itemResponse, TAdditionalData additionalData)
        {
            // There is no separate null check here, so a null argument fails the cast and is
            // reported as ArgumentException.
            var request = additionalData as ExternalAdaptiveRequest;
            if (request == null || !request.IsValid())
                throw new ArgumentException("Invalid adaptive next item data", nameof(additionalData));

            var response = await m_service.GetNextItemAsync(request.Source, request.RequestModel);

            // As in the sync path, a missing response model gives null rather than an error
            // response.
            return response != null ? buildResponse(response) : default ;
        }
    }
}
