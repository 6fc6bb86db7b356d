using System;

namespace Surpass.BusinessLogic.Marking.Exceptions
{
	/// <summary>
	/// Exception subclass with one constructor that passes its message to the base Exception.
	/// </summary>
	public class UtilityXDocumentHelperException : Exception
	{
		public UtilityXDocumentHelperException(string message)
			: base(message)
		{
		}
	}
}
