using System;

namespace Surpass.BusinessLogic.Marking.Exceptions
{
	/// <summary>
	/// Exception subclass forwarding either a message or a message with its inner exception to the
	/// base Exception.
	/// </summary>
	public class SectionSelectorException : Exception
	{
		public SectionSelectorException(string message)
			: base(message)
		{ }


		public SectionSelectorException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
