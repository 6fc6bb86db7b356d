/*
 * Asks an external adaptive engine for the next item or items of a section and reshapes its answer
 * into a QuestionPickerResponse. GetNextItem and GetNextItemAsync both cast additionalData to
 * ExternalAdaptiveRequest and validate it. They then pass its Source and RequestModel to the
 * communication object and hand any non-null result to buildResponse, so the blocking and awaited
 * paths map results identically. The communication object, set in the constructor, is the only
 * state kept between calls.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Adaptive
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Common.Model.UserResponses.Interfaces;
    using Framework.Interfaces;
    using Framework.Models;
    using Infrastructure;
    using Models.Request;
    using Models.Response;
    using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
    using Validators;

    internal class AdaptiveAlgorithmController : IAsyncQuestionPickerService, IQuestionPickerService
    {
        private readonly IExternalAdaptiveServiceCommunication m_service;

        internal AdaptiveAlgorithmController(IExternalAdaptiveServiceCommunication communication)
        {
            // A null argument falls back to a new ExternalAdaptiveServiceCommunication, so
            // m_service is never null after construction.
            m_service = communication ?? new ExternalAdaptiveServiceCommunication();
        }

        public IQuestionPickerResponse GetNextItem<TAdditionalData>(IItemResponse previousResponses, TAdditionalData additionalData)
        {
            // Only the blocking path checks for null first and throws ArgumentNullException. In
            // the async path a null fails the cast and surfaces as ArgumentException instead.
            if (additionalData == null)
            {
                throw new ArgumentNullException(nameof(additionalData));
            }

            // Any other type of additionalData gives null here and is rejected just like a request
            // that fails IsValid, for example a blank Source or a RequestModel with a negative id.
            var request = additionalData as ExternalAdaptiveRequest;

            if (request == null || !request.IsValid())
            {
                throw new ArgumentException("Invalid ExternalAdaptiveRequest", nameof(additionalData));
            }

            var result = m_service.GetNextItem(request.Source, request.RequestModel);

            if (result == null)
            {
                // A null result is passed back as null, not as an empty response, so callers must
                // check for it.
                return null;
            }

            return buildResponse(result);
        }

        public async Task<IQuestionPickerResponse> GetNextItemAsync<TAdditionalData>(IItemResponse previousResponses, TAdditionalData additionalData)
        {
            var request = additionalData as ExternalAdaptiveRequest;

            if (request == null || !request.IsValid())
            {
                throw new ArgumentException("Invalid ExternalAdaptiveRequest", nameof(additionalData));
            }

            var result = await m_service.GetNextItemAsync(request.Source, request.RequestModel);

            if (result == null)
            {
                return null;
            }

            return buildResponse(result);
        }

        /// <summary>
        /// Copies items, ability data and errors into a new QuestionPickerResponse. When
        /// result.Response is null, NextItems stays the empty list from the QuestionPickerResponse
        /// constructor, both flags stay false, and only result.Errors is copied.
        /// </summary>
        private static QuestionPickerResponse buildResponse(ResponseModel<ExternalAdaptiveResponse> result)
        {
            var response = new QuestionPickerResponse();
            QuestionPickerError criticalError = null;
            var adaptiveResponse = result.Response;

            if (adaptiveResponse != null)
            {
                var nextItems = new List<NextItem>();

                if (adaptiveResponse.NextItem != null && adaptiveResponse.NextItem.Any())
                {
                    nextItems.AddRange(adaptiveResponse.NextItem.Select(item => new NextItem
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

                AdaptiveAlgorithmResponse algorithmResponse = null;

                if (adaptiveResponse.AlgorithmResponse != null)
                {
                    algorithmResponse = new AdaptiveAlgorithmResponse
                    {
                        AbilityEstimate = adaptiveResponse.AlgorithmResponse.AbilityEstimate,
                        StandardError = adaptiveResponse.AlgorithmResponse.StandardError,
                        StatusCode = adaptiveResponse.AlgorithmResponse.StatusCode
                    };
                }

                response.NextItems = nextItems;
                // One returned item is a single question, and two or more form an item group; for
                // example, 3 items give IsItemGroup true.
                response.IsItemGroup = nextItems.Count > 1;
                response.IsEndOfSection = adaptiveResponse.StopTestDelivery;
                response.AlgorithmResponse = algorithmResponse;

                if (adaptiveResponse.CriticalError)
                {
                    // The status code doubles as the error code, and -1 is used when the engine
                    // sent no algorithm response to take it from.
                    var errorCode = adaptiveResponse.AlgorithmResponse != null ? adaptiveResponse.AlgorithmResponse.StatusCode : -1;

                    criticalError = new QuestionPickerError
                    {
                        ErrorCode = errorCode,
                        Message = $"Algorithm returned critical error. Error code: {errorCode}"
                    };
                }
            }

            if (result.Errors != null)
            {
                response.Errors = result.Errors
                    .Select(error => new QuestionPickerError { ErrorCode = error.ErrorCode, Message = error.Message })
                    .ToList();
            }

            if (criticalError != null)
            {
                var criticalErrors = new List<QuestionPickerError> { criticalError };
                // The critical error goes after any service errors. Two service errors plus a
                // critical one give three entries with the critical one last; with no service
                // errors the list holds only the critical one.
                response.Errors = response.Errors?.Concat(criticalErrors) ?? criticalErrors;
            }

            return response;
        }
    }
}
