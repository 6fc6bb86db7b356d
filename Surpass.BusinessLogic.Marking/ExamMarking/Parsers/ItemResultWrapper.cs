/*
 * Holds one parsed item result together with its effective mark, viewing time, item type, raw IRT
 * parameters and domain groups. IsIrt checks whether the raw parameters are usable, and
 * IrtParameters turns them into doubles for the IRT calculation.
 */
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt;
using Surpass.BusinessLogic.Marking.PageMarking.Model;
using Surpass.Common.Model.Items.Results;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Parsers
{
	public class ItemResultWrapper
	{
		public ItemResult ItemResult { get; }
		public decimal Mark { get; }
		public int UserTotalTime { get; }
		public EItemType ItemType { get; }
		/// <summary>
		/// A missing A defaults to 1 and a missing C to 0, but B has no default. IsIrt is only true
		/// when B is present. Passed needs full marks: with a total of 2 and a mark of 1 it is
		/// false.
		/// </summary>
		public ItemIrtParameters IrtParameters => new ItemIrtParameters
		{
			IrtA = System.Convert.ToDouble(IrtRawParameters.IrtA ?? 1),
			IrtB = System.Convert.ToDouble(IrtRawParameters.IrtB.Value),
			IrtC = System.Convert.ToDouble(IrtRawParameters.IrtC ?? 0),
			Passed = ItemResult.TotalMark == Mark
		};
		public ItemRawIrtParameters IrtRawParameters { get; }
		public IrtDomains IrtDomains { get; }
		/// <summary>
		/// Requires a question item with B present, A absent or positive, and C absent or in the
		/// range [0, 1).
		/// </summary>
		public bool IsIrt => ItemType == EItemType.Question
			&& IrtRawParameters.IrtB != null
			&& (IrtRawParameters.IrtA == null || IrtRawParameters.IrtA > decimal.Zero)
			&& (IrtRawParameters.IrtC == null || (IrtRawParameters.IrtC >= 0 && IrtRawParameters.IrtC < 1));

		public ItemResultWrapper(ItemResult itemResult, decimal mark, int userTotalTime, EItemType itemType,
			ItemRawIrtParameters irtParameters, IrtDomains irtDomains)
		{
			IrtRawParameters = irtParameters;
			IrtDomains = irtDomains;
			ItemResult = itemResult;
			Mark = mark;
			UserTotalTime = userTotalTime;
			ItemType = itemType;
		}
	}
}
