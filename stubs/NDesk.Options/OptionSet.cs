// Stand-in for NDesk.Options' OptionSet, written from its callers: SecureClientInitialRun Program
// (new OptionSet(), Add(prototype, Action<string>), Parse(string[])), SecureClientCore CCommandLineArgsFactory
// (collection initialiser of { prototype, Action<string> }, Add, Parse) and OptionValueCollection
// (MessageLocalizer). Parsing is handed on to Mono.Options.OptionSet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace NDesk.Options
{
    public class OptionSet : IEnumerable<Option>
    {
        private static readonly ConditionalWeakTable<Mono.Options.OptionSet, OptionSet> Owners =
            new ConditionalWeakTable<Mono.Options.OptionSet, OptionSet>();

        private readonly Mono.Options.OptionSet inner;
        private readonly List<Option> options = new List<Option>();

        public OptionSet()
            : this(f => f)
        {
        }

        public OptionSet(Converter<string, string> localizer)
        {
            this.inner = new Mono.Options.OptionSet(localizer);
            Owners.Add(this.inner, this);
        }

        public Converter<string, string> MessageLocalizer
        {
            get { return this.inner.MessageLocalizer; }
        }

        internal static OptionSet Owning(Mono.Options.OptionSet set)
        {
            OptionSet owner;
            return Owners.TryGetValue(set, out owner) ? owner : null;
        }

        public OptionSet Add(Option option)
        {
            this.inner.Add(option.Inner);
            this.options.Add(option);
            return this;
        }

        public OptionSet Add(string prototype, Action<string> action)
        {
            return this.Add(prototype, null, action);
        }

        public OptionSet Add(string prototype, string description, Action<string> action)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            return this.Add(new ActionOption(prototype, description, action));
        }

        /// <summary>
        /// Runs the actions of the options found in the arguments and returns the arguments no option took.
        /// </summary>
        public List<string> Parse(IEnumerable<string> arguments)
        {
            try
            {
                return this.inner.Parse(arguments);
            }
            catch (Mono.Options.OptionException e)
            {
                throw new OptionException(e.Message, e.OptionName, e);
            }
        }

        public IEnumerator<Option> GetEnumerator()
        {
            return this.options.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private sealed class ActionOption : Option
        {
            private readonly Action<string> action;

            public ActionOption(string prototype, string description, Action<string> action)
                : base(prototype, description, 1)
            {
                this.action = action;
            }

            protected override void OnParseComplete(OptionContext c)
            {
                this.action(c.OptionValues[0]);
            }
        }
    }
}
