using System.Runtime.InteropServices;

namespace NDesk.Options
{
    /// <summary>
    /// Provides execution context of the current Option invokation.
    /// </summary>
    [ComVisible(true)]
    public class OptionContext
    {
        Option option;
        string name;
        int index;
        OptionSet set;
        OptionValueCollection optionValues;

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionContext"></see> class.
        /// </summary>
        /// <param name="set">The current Option instance.</param>
        public OptionContext(OptionSet set)
        {
            // The set is fixed for the context's lifetime; only Option, OptionName and OptionIndex
            // are reassigned after construction.
            this.set = set;
            // The value collection is created once and bound to this context, so OptionValues
            // always returns the same instance.
            this.optionValues = new OptionValueCollection(this);
        }

        public Option Option
        {
            get { return option; }
            set { option = value; }
        }

        public string OptionName
        {
            get { return name; }
            set { name = value; }
        }

        public int OptionIndex
        {
            get { return index; }
            set { index = value; }
        }

        public OptionSet OptionSet
        {
            get { return set; }
        }

        public OptionValueCollection OptionValues
        {
            get { return optionValues; }
        }
    }
}
