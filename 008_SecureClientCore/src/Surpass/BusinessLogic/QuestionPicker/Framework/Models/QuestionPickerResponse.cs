using System.Collections.Generic;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
	/// <summary>
	/// This class wraps all the necessary data related to a service response.
	/// </summary>
	internal class QuestionPickerResponse : IQuestionPickerResponse
	{
		public QuestionPickerResponse()
		{
			// Always initialise the NextItems to prevent the NullRef exception
			NextItems = new List<NextItem>();
		}

		/// <summary>
		/// The items to deliver next.
		/// </summary>
		public IEnumerable<NextItem> NextItems { get; set; }
		/// <summary>
		/// Will be False unless the next item is an item group.
		/// </summary>
		public bool IsItemGroup { get; set; }

		/// <summary>
		/// Will be True if it's the end of section.
		/// </summary>
		public bool IsEndOfSection { get; set; }

		/// <summary>
		/// The Adaptive Algorithm response.
		/// </summary>
		public IAlgorithmResponse AlgorithmResponse { get; set; }

		/// <summary>
		/// Unlike NextItems, the constructor does not initialise Errors, so it stays null until
		/// set. Code reading it must check for null, not an empty list.
		/// </summary>
		public IEnumerable<QuestionPickerError> Errors { get; set; }
	}
}
