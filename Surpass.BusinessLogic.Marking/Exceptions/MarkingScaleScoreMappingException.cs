/*
 * Exception subclass whose only constructor passes its message to the base Exception.
 */
using System;

namespace Surpass.BusinessLogic.Marking.Exceptions
{
	public class MarkingScaleScoreMappingException : Exception
	{
		public MarkingScaleScoreMappingException(string message)
			: base(message)
		{ }
	}
}
