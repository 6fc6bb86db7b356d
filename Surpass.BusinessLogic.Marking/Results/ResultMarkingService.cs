/*
 * Turns an item's XML and the candidate's response XML into an ItemResultModel. It parses both,
 * builds a Page from them and an optional rescoring rule, then asks every markable component of
 * every scene to fill one shared model. For information pages it also appends an entry carrying
 * the page Id.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using Surpass.BusinessLogic.Marking.PageMarking.Model;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Interfaces;
using Surpass.BusinessLogic.Marking.Results.Interfaces;
using Surpass.BusinessLogic.Marking.Results.Model;
using Surpass.BusinessLogic.Marking.Utility;

namespace Surpass.BusinessLogic.Marking.Results
{
    public class ResultMarkingService : IResultMarkingService
    {
        #region Public Methods

        public ItemResultModel DeserializeResult(string itemXml, string itemResponseData,
            decimal? userMark = null, decimal? totalMark = null, string algorithmResponseData = null, PageMarking.Rescoring.RescoredPageRule rescoringRule = null)
        {
            // A null or empty itemXml throws here, while a null or empty response is allowed and
            // leaves xResult null.
            if (string.IsNullOrEmpty(itemXml))
            {
                throw new ArgumentNullException("itemXml");
            }

            XElement xItem = XElement.Parse(itemXml);

            XElement xResult = null;

            if (!string.IsNullOrEmpty(itemResponseData))
            {
                xResult = XElement.Parse(itemResponseData);
            }

            // Backwards Compatibility - Used by Native tests to Calculate results
            if (totalMark == null)
            {
                // Without an explicit total, the total is read from the metaData/PAGE/TotalMark
                // element, and this line throws if that element is absent or not a number.
                totalMark = decimal.Parse(xItem.XPathSelectElement("./metaData/PAGE/TotalMark").Value);
            }

            Page page = new Page(xItem, xResult, rescoringRule);

            // An explicit userMark takes precedence. Otherwise the response's um attribute is read
            // with decimal.Zero as its default, and with no response the mark is 0.
            var userMarkToParse = userMark ?? (xResult != null ? xResult.GetAttributeValue("um", decimal.Zero) : decimal.Zero);

            var itemResultModel = new ItemResultModel();

            if (algorithmResponseData != null)
            {
                itemResultModel.AlgorithmResponseData = algorithmResponseData;
            }

            foreach (var scene in page.Scenes)
            {
                foreach (IMarkableComponent component in scene.Components)
                {
                    component.FillModel(itemResultModel, page, userMarkToParse, (decimal)totalMark);
                }

                // This check runs inside the scene loop, so an information page with two scenes
                // adds two entries with the same Id.
                if (page.ItemTypeKey == Model.EItemTypeKey.InformationPage)
                {
                    Model.ItemResponseInformationPageModel informationPageModel = new Model.ItemResponseInformationPageModel();
                    informationPageModel.Id = page.Id;

                    if (itemResultModel.InformationPageModels == null)
                    {
                        itemResultModel.InformationPageModels = new System.Collections.Generic.List<Model.ItemResponseInformationPageModel>();
                    }
                    itemResultModel.InformationPageModels.Add(informationPageModel);
                }
            }

            return itemResultModel;
        }
        #endregion
    }
}
