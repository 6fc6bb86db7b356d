using System;

namespace Surpass.BusinessLogic.Marking.Exceptions
{
	/// <summary>
	/// Exception subclass whose single constructor hands its message straight to the base
	/// Exception.
	/// </summary>
	public class MarkingStructureXmlException : Exception
	{
		public MarkingStructureXmlException(string message)
			: base(message)
		{ }
	}
}
