/*
 * Exception subclass that forwards either a message, or a message with its inner cause, to the
 * base Exception.
 */
using System;

namespace Surpass.BusinessLogic.Marking.Exceptions
{
	public class MarkingGradeBoundaryException : Exception
	{
		public MarkingGradeBoundaryException(string message)
			: base(message)
		{ }


		public MarkingGradeBoundaryException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
