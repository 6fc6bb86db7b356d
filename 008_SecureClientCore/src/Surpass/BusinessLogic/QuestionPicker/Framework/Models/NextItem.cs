namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
	/// <summary>
	/// Class representing the vital response item attributes.
	/// </summary>
	public class NextItem
	{
		/// <summary>
		/// Original Item Id.
		/// </summary>
		public string ItemId { get; set; }

		/// <summary>
		/// Version of the Response item.
		/// </summary>
		public int Version { get; set; }

		/// <summary>
		/// Name of the Response Item.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The item marking type.
		/// </summary>
		public int MarkingType { get; set; }

		/// <summary>
		/// The type of item (MC, EE, etc.).
		/// </summary>
		public int QuestionType { get; set; }

		/// <summary>
		/// The item type
		/// </summary>
		public int ItemType { get; set; }

		/// <summary>
		/// Total mark for the item.
		/// </summary>
		public int TotalMark { get; set; }

		/// <summary>
		/// The language of the item.
		/// </summary>
		public string Language { get; set; }
	}
}
