using System.Linq;
using System.Xml;
using System.Xml.Linq;

using Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces;
using Surpass.BusinessLogic.Marking.Utility;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.MultipleChoice
{
    /// <summary>
    /// One option ("I" element) of a multiple choice component: the answer key read from the page
    /// XML and the candidate's choice injected from the response.
    /// </summary>
    internal class MultipleChoiceItem : Component, IItem
    {
        /// <summary>
        /// The option label shown to the candidate, e.g. "A"; rescoring rules match options by it.
        /// </summary>
        public string AssociateCharacter { get; set; }

        public bool CorrectAnswer { get; set; }

        /// <summary>
        /// Null when the option carries no weighted mark.
        /// </summary>
        public int? Weight { get; set; }

        public bool Selected { get; set; }

        public bool HasScannedResponse { get; set; }

        public string HtmlText { get; set; }

        public string CustomLabel { get; set; }

        public bool RequiresExtraInfo { get; set; }

        public string ExtraInfoLabel { get; set; }

        /// <summary>
        /// Text the candidate entered for an option that requires extra information.
        /// </summary>
        public string ExtraInfo { get; set; }

        /// <summary>
        /// An option such as "none of the above" that is scored on its own.
        /// </summary>
        public bool isExclusive { get; set; }

        public MultipleChoiceItem(XElement item, XElement pageXmlFull)
        {
            Id = item.GetAttributeValue("ID", string.Empty);
            AssociateCharacter = item.GetAttributeValue("ac", string.Empty);
            CorrectAnswer = item.GetAttributeValue("cor", false);
            Weight = item.GetAttributeValue<int?>("wei", null);
            isExclusive = item.GetAttributeValue("exclusive", false);
            CustomLabel = item.GetAttributeValue<string>("customLabel", null);
            RequiresExtraInfo = item.GetAttributeValue("requiresExtraInfo", false);
            ExtraInfoLabel = item.GetAttributeValue<string>("extraInfoLabel", null);
            HtmlText = getInnerXml(item.Descendants("FONT").FirstOrDefault());
        }

        /// <summary>
        /// A missing candidate element leaves the option unselected.
        /// </summary>
        public void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            Selected = false;
            ExtraInfo = null;
            if (candidateXmlDoc != null)
            {
                Selected = candidateXmlDoc.GetAttributeValue("sl", false);
                ExtraInfo = candidateXmlDoc.GetAttributeValue<string>("extraInfo", null);

                var scannedResponse = candidateXmlDoc.GetXElementFromHigherLevel("scannedResponses");
                HasScannedResponse = scannedResponse?.HasElements ?? false;
            }
        }

        private static string getInnerXml(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            using (XmlReader reader = element.CreateReader())
            {
                reader.MoveToContent();
                return reader.ReadInnerXml();
            }
        }

        #region Serialisation

        /// <summary>
        /// Written with the names the response model reads back: id, sl, ac and ca.
        /// </summary>
        public override XElement Serialise()
        {
            var xElement = new XElement("i");
            xElement.Add(new XAttribute("id", Id));
            xElement.Add(new XAttribute("sl", SerialiseBool(Selected)));
            xElement.Add(new XAttribute("ac", AssociateCharacter));
            xElement.Add(new XAttribute("ca", SerialiseBool(CorrectAnswer)));
            if (ExtraInfo != null)
            {
                xElement.Add(new XAttribute("extraInfo", ExtraInfo));
            }
            return xElement;
        }

        #endregion
    }
}
