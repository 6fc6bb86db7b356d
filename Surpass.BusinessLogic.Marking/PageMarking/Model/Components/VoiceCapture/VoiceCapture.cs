/*
 * Models a voice recording component that is captured but never scored, so Mark is always zero.
 * InjectCandidateResponse checks the candidate element for a recording. If one exists, it builds a
 * VoiceCaptureItem from the element and picks a file type label. Serialise and FillModel then
 * report that state.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.VoiceCapture
{
    using System.Linq;
    using System.Xml.Linq;
    using Surpass.Common.Utility.Xml;
    using Results;
    using Results.Model;
    using Rescoring.Internal;
    using Utility;

    internal class VoiceCapture : MarkableComponent
    {
        public VoiceCaptureItem Item { get; set; }
        /// <summary>
        /// Copied from the candidate's "ie" attribute, defaulting to 0 when absent, and written
        /// back unchanged by Serialise.
        /// </summary>
        public int Ie { get; set; }

        public VoiceCapture(XElement componentXml) : base(componentXml)
        {
        }

        public override XElement Serialise()
        {
                var result = new XElement("c");

                result.Add(new XAttribute("ie", this.Ie));
                // The type is written as its numeric enum value, because format "d" gives the
                // number rather than the name.
                result.Add(new XAttribute("typ", EComponentType.VoiceCapture.ToString("d")));
                result.Add(new XAttribute("id", Id));
                result.Add(new XAttribute("wei", Weight));
                result.Add(new XAttribute("um", Mark()));
                result.Add(new XAttribute("ua", SerialiseBool(Attempted)));
                result.Add(Item?.Serialise());

                return result;
        }

        public override bool Attempted => this.HasData;

        public string Response { get; set; }

        public string FileType { get; set; }

        public bool HasData { get; internal set; }

        public override decimal Mark() => decimal.Zero;

        /// <summary>
        /// With no candidate element, HasData stays false and Item stays null. Serialise then leaves
        /// out the item element.
        /// </summary>
        public override void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            if (candidateXmlDoc != null)
            {
                // A recording counts as present if any "i" child holds a "data" child, and this
                // flag alone drives Attempted.
                HasData = candidateXmlDoc.Elements("i").Any(i => i.Elements("data").Any());
                Ie = candidateXmlDoc.GetAttributeValue("ie", 0);

                if (HasData)
                {
                    Item = new VoiceCaptureItem(candidateXmlDoc.Elements("i").First());
                    // A "coU" value of 0 maps to "btla", and any other value maps to "mp3".
                    FileType = Item.FileType == 0 ? "btla" : "mp3";
                }
            }

            // Response is cleared to empty on every call, whether or not a candidate element was
            // given.
            Response = string.Empty;
        }

        /// <summary>
        /// Left empty, so rescoring rules have no effect on this component, whereas the other
        /// components here throw.
        /// </summary>
        public override void ApplyRescoringRule(RescoringComponentRule rule)
        {
        }

        public override void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark)
        {
            model.VoiceCaptureModel.Add(this.CreateVoiceCaptureModel(page.Id, mark, totalMark));
        }

        private VoiceCaptureResultModel CreateVoiceCaptureModel(string pageId, decimal userMark, decimal totalMark)
        {
            var result = new VoiceCaptureResultModel();

            // Base settings are applied first, and then the recording's file type and response are
            // added.
            SetBaseModelSettings(pageId, userMark, this, result, totalMark, EItemType.Question);

            SetVoiceCaptureSettings(this, result);

            return result;
        }

        private static void SetVoiceCaptureSettings(VoiceCapture item, VoiceCaptureResultModel result)
        {
            result.FileType = item.FileType;
            result.Response = item.Response;
        }
    }
}
