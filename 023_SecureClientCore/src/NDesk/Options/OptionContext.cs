/*
 * Holds the state of one option during parsing: the owning OptionSet, fixed at construction, and
 * the current Option, name and index, which callers update between options, plus a value
 * collection tied back to this context.
 */
using System.Runtime.InteropServices;

namespace NDesk.Options
{
    [ComVisible(true)]
    public class OptionContext
    {
        private Option option;
        private string name;
        private int index;
        private OptionSet set;
        private OptionValueCollection c;

        public OptionContext(OptionSet set)
        {
            this.set = set;
            // The collection keeps this context so that its indexer checks reads against whichever
            // Option is current at read time.
            this.c = new OptionValueCollection(this);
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
            get { return c; }
        }
    }
}
