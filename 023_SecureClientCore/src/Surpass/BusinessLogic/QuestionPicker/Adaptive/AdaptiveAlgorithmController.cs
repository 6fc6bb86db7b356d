/*
 * Sends an adaptive question-picker request to an external adaptive service and maps the reply
 * into the framework's response model. Both entry points check that the additional data is a valid
 * ExternalAdaptiveRequest, pass its Source and RequestModel to the communication object, and hand
 * any non-null reply to ConvertResponse. ConvertResponse copies the next items and algorithm
 * figures, derives the group and end-of-section flags, and merges service errors with a critical
 * error it builds itself.
 */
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
    internal class AdaptiveAlgorithmController : IAsyncQuestionPickerService
    {
        /// <summary>
        /// Set once in the constructor and used by both the sync and async calls.
        /// </summary>
        private readonly IExternalAdaptiveServiceCommunication m_service;

        internal AdaptiveAlgorithmController(IExternalAdaptiveServiceCommunication service)
        {
            // A null argument falls back to a new ExternalAdaptiveServiceCommunication, so
            // m_service is not null after construction.
            m_service = service ?? new ExternalAdaptiveServiceCommunication();
        }

        public IQuestionPickerResponse GetNextItem<TAdditionalData>(IItemResponse itemResponse, TAdditionalData additionalData)
        {
            // Only the sync path raises ArgumentNullException, because it checks for null before
            // the type test.
            if (additionalData == null)
            {
                throw new ArgumentNullException(nameof(additionalData));
            }

            // The pattern both casts and binds the request; the validator runs only when the cast
            // succeeds, because || short-circuits.
            if (!(additionalData is ExternalAdaptiveRequest externalAdaptiveRequest) ||
                !ExternalAdaptiveRequestValidator.IsValid(externalAdaptiveRequest))
            {
                throw new ArgumentException("Data is not valid for this question picker", nameof(additionalData));
            }

            var response = m_service.GetNextItem(externalAdaptiveRequest.Source, externalAdaptiveRequest.RequestModel);

            // A null service reply yields null rather than an empty response, so callers must
            // handle null.
            return response == null ? null : ConvertResponse(response);
        }

        public async Task<IQuestionPickerResponse> GetNextItemAsync<TAdditionalData>(IItemResponse itemResponse,
            TAdditionalData additionalData)
        {
            // Null additionalData fails the is test, so here it surfaces as ArgumentException, not
            // ArgumentNullException.
            if (!(additionalData is ExternalAdaptiveRequest externalAdaptiveRequest) ||
                !ExternalAdaptiveRequestValidator.IsValid(externalAdaptiveRequest))
            {
                throw new ArgumentException("Data is not valid for this question picker", nameof(additionalData));
            }

            var response = await m_service.GetNextItemAsync(externalAdaptiveRequest.Source, externalAdaptiveRequest.RequestModel);

            return response == null ? null : ConvertResponse(response);
        }

        /// <summary>
        /// The critical error is held in a local until the service errors have been copied, so it
        /// ends up last in the merged list.
        /// </summary>
        private static QuestionPickerResponse ConvertResponse(ResponseModel<ExternalAdaptiveResponse> response)
        {
            QuestionPickerError questionPickerError = null;

            var internalResponse = new QuestionPickerResponse();

            // When Response is null, the result keeps its constructor defaults (empty NextItems,
            // false flags, null AlgorithmResponse), and only Errors can be set.
            if (response.Response != null)
            {
                var nextItems = new List<NextItem>();

                if (response.Response.NextItem != null && response.Response.NextItem.Any())
                {
                    nextItems.AddRange(response.Response.NextItem.Select(n => new NextItem
                    {
                        ItemId = n.Id,
                        Name = n.Name,
                        ItemType = n.ItemType,
                        MarkingType = n.MarkingType,
                        QuestionType = n.QuestionType,
                        TotalMark = n.TotalMark,
                        Version = n.Version,
                        Language = n.Language
                    }));
                }

                IAlgorithmResponse algorithmResponse = null;

                if (response.Response.AlgorithmResponse != null)
                {
                    algorithmResponse = new AdaptiveAlgorithmResponse
                    {
                        AbilityEstimate = response.Response.AlgorithmResponse.AbilityEstimate,
                        StandardError = response.Response.AlgorithmResponse.StandardError,
                        StatusCode = response.Response.AlgorithmResponse.StatusCode
                    };
                }

                internalResponse.NextItems = nextItems;
                // Two or more items mark a group: 2 items give true, while 1 or 0 give false.
                internalResponse.IsItemGroup = nextItems.Count > 1;
                internalResponse.IsEndOfSection = response.Response.StopTestDelivery;
                internalResponse.AlgorithmResponse = algorithmResponse;

                if (response.Response.CriticalError)
                {
                    // The status code comes from the algorithm response when there is one, else
                    // -1, so a critical error with no algorithm data reports -1.
                    var statusCode = response.Response.AlgorithmResponse?.StatusCode ?? -1;

                    questionPickerError = new QuestionPickerError
                    {
                        ErrorCode = statusCode,
                        Message = $"There was a critical error calling the external adaptive algorithm. Status code: {statusCode}"
                    };
                }
            }

            if (response.Errors != null)
            {
                // This replaces Errors wholesale with one entry per service error.
                internalResponse.Errors =
                    response.Errors.Select(e => new QuestionPickerError { ErrorCode = e.ErrorCode, Message = e.Message })
                        .ToList();
            }

            if (questionPickerError != null)
            {
                var newErrorList = new List<QuestionPickerError> { questionPickerError };
                // The critical error goes after any service errors; with two service errors the
                // result has three entries, the critical one last, and with no Errors it is the
                // only entry.
                internalResponse.Errors = internalResponse.Errors?.Concat(newErrorList) ?? newErrorList;
            }

            return internalResponse;
        }
    }
}
