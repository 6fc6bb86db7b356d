// Stand-in for NDesk.Options' Option, written from its callers (OptionContext, OptionValueCollection, OptionSet).
// The prototype is read by Mono.Options: each Option carries a Mono.Options option that Mono's parser matches,
// and whose values are handed back here through an NDesk OptionContext.
using System;

namespace NDesk.Options
{
    public abstract class Option
    {
        private readonly MonoOption inner;

        protected Option(string prototype, string description)
            : this(prototype, description, 1)
        {
        }

        protected Option(string prototype, string description, int maxValueCount)
        {
            this.inner = new MonoOption(this, prototype, description, maxValueCount);
        }

        public string Prototype
        {
            get { return this.inner.Prototype; }
        }

        public string Description
        {
            get { return this.inner.Description; }
        }

        public OptionValueType OptionValueType
        {
            get { return (OptionValueType)(int)this.inner.OptionValueType; }
        }

        public int MaxValueCount
        {
            get { return this.inner.MaxValueCount; }
        }

        internal Mono.Options.Option Inner
        {
            get { return this.inner; }
        }

        public string[] GetNames()
        {
            return this.inner.GetNames();
        }

        public void Invoke(OptionContext c)
        {
            this.OnParseComplete(c);
            c.OptionName = null;
            c.Option = null;
            c.OptionValues.Clear();
        }

        protected abstract void OnParseComplete(OptionContext c);

        public override string ToString()
        {
            return this.Prototype;
        }

        // The Mono.Options side: Mono parses the argument and calls OnParseComplete with its context;
        // the name, index and values are copied into an NDesk context and the NDesk option is invoked.
        private sealed class MonoOption : Mono.Options.Option
        {
            private readonly Option owner;

            public MonoOption(Option owner, string prototype, string description, int maxValueCount)
                : base(prototype, description, maxValueCount)
            {
                this.owner = owner;
            }

            protected override void OnParseComplete(Mono.Options.OptionContext c)
            {
                OptionSet set = OptionSet.Owning(c.OptionSet);
                OptionContext context = new OptionContext(set);
                context.Option = this.owner;
                context.OptionName = c.OptionName;
                context.OptionIndex = c.OptionIndex;
                foreach (string value in c.OptionValues)
                {
                    context.OptionValues.Add(value);
                }

                this.owner.Invoke(context);
            }
        }
    }
}
