namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.Hotspot
{
    using System.Xml.Linq;
    using Results;
    using Results.Model;

    /// <summary>
    /// An image map (hotspot) component. Its answer areas are not read here, so like
    /// <see cref="Unsupported"/> it takes the attempt flag and mark stored in the candidate XML,
    /// and it reports them as a hotspot result.
    /// </summary>
    internal class HotspotComponent : Unsupported
    {
        public HotspotComponent(XElement componentXml) : base(componentXml)
        {
        }

        public override void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark)
        {
            var result = new HotspotResultModel();
            SetBaseModelSettings(page.Id, mark, this, result, totalMark, EItemType.Question);
            result.IsCorrect = mark == 1;
            model.HotspotResultModels.Add(result);
        }
    }
}
