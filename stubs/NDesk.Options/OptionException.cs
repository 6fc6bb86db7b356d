// Stand-in for NDesk.Options' OptionException, written from its callers (OptionValueCollection.AssertValid,
// OptionSet.Parse, which turns Mono.Options' exception into this one).
using System;

namespace NDesk.Options
{
    [Serializable]
    public class OptionException : Exception
    {
        private string option;

        public OptionException(string message, string optionName)
            : base(message)
        {
            this.option = optionName;
        }

        public OptionException(string message, string optionName, Exception innerException)
            : base(message, innerException)
        {
            this.option = optionName;
        }

        public string OptionName
        {
            get { return this.option; }
        }
    }
}
