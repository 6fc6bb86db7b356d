using System;

namespace Surpass.BusinessLogic.Marking.Exceptions
{
	/// <summary>
	/// Exception subclass that forwards a message, or a message plus the inner exception that
	/// caused it, to the base Exception.
	/// </summary>
	public class MarkingScoreBoundaryCalculationException : Exception
	{
		public MarkingScoreBoundaryCalculationException(string message)
			: base(message)
		{ }


		public MarkingScoreBoundaryCalculationException(string message, Exception inner)
			: base(message, inner)
		{ }
	}
}
