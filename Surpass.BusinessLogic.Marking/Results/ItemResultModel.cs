/*
 * Collects the result models of one item, with one list per question type, together with algorithm
 * response data, information page models and an item version. ResultMarkingService creates an
 * instance and passes it to every markable component's FillModel, so all components write into the
 * same object.
 */
using System.Collections.Generic;
using Surpass.BusinessLogic.Marking.Results.Model;

namespace Surpass.BusinessLogic.Marking.Results
{
    public class ItemResultModel
    {
        /// <summary>
        /// Every list except InformationPageModels starts empty rather than null, so fillers can
        /// call Add without checks. InformationPageModels starts null and is created only when an
        /// information page is added, so readers must handle null. The public setters also let any
        /// list be replaced, including with null.
        /// </summary>
        public ItemResultModel() : base()
        {
            MultipleChoiceModel = new List<MultipleChoiceResultModel>();
            MultipleResponseModel = new List<MultipleResponseResultModel>();
            EitherOrModel = new List<EitherOrQuestionResultModel>();
            UnsupportedQuestionTypesModel = new List<UnsupportedQuestionTypesResultModel>();
            VoiceCaptureModel = new List<VoiceCaptureResultModel>();
            FileAttachModel = new List<PageMarking.Model.FileAttachResultModel>();
            ShortAnswerModel = new List<ShortAnswerQuestionResultModel>();
            NumericalEntryModel = new List<NumericalEntryQuestionResultModel>();
            LikertModel = new List<LikertResultModel>();
            ExtendedMatchingResultModels = new List<ExtendedMatchingResultModel>();
            HotspotResultModels = new List<HotspotResultModel>();
            DragAndDropResultModels = new List<DragAndDropResultModel>();
            SelectFromAListResultModels = new List<SelectFromAListResultModel>();
            CustomQuestionTypeModel = new List<CustomQuestionTypeResultsModel>();
        }

        public List<CustomQuestionTypeResultsModel> CustomQuestionTypeModel { get; set; }

        public List<ExtendedMatchingResultModel> ExtendedMatchingResultModels { get; set; }

        public List<MultipleChoiceResultModel> MultipleChoiceModel { get; set; }

        public List<EitherOrQuestionResultModel> EitherOrModel { get; set; }

        public List<MultipleResponseResultModel> MultipleResponseModel { get; set; }

        public List<UnsupportedQuestionTypesResultModel> UnsupportedQuestionTypesModel { get; set; }

        public List<VoiceCaptureResultModel> VoiceCaptureModel { get; set; }

        /// <summary>
        /// Stays null unless DeserializeResult receives algorithm response data that is not null.
        /// </summary>
        public string AlgorithmResponseData { get; set; }

        /// <summary>
        /// Unlike the other lists, its element type is taken from the PageMarking.Model namespace.
        /// </summary>
        public List<PageMarking.Model.FileAttachResultModel> FileAttachModel { get; set; }

        public List<ShortAnswerQuestionResultModel> ShortAnswerModel { get; set; }

        public List<NumericalEntryQuestionResultModel> NumericalEntryModel { get; set; }

        public List<LikertResultModel> LikertModel { get; set; }

        public List<HotspotResultModel> HotspotResultModels { get; set; }

        public List<DragAndDropResultModel> DragAndDropResultModels { get; set; }

        public List<SelectFromAListResultModel> SelectFromAListResultModels { get; set; }

        /// <summary>
        /// Quick fix for being able to return pngs to the client during the Review screen (also used for printing)
        /// </summary>
        public List<Model.ItemResponseInformationPageModel> InformationPageModels { get; set; }

        /// <summary>
        /// Livemark requires the item version to check if customquestiontype markers have been updated
        /// </summary>
        public int? ItemVersion { get; set; }
    }
}
