/*
 * Stores the string values gathered for the option that a context is handling, in a private
 * List<string> that most IList and IList<string> members simply forward to. Reads through the
 * typed indexer are checked against the context's current Option, so the context needs its Option,
 * OptionName and OptionSet set before values are read by index. Adds, removes and writes are not
 * checked.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

namespace NDesk.Options
{
    [ComVisible(true)]
    public class OptionValueCollection : IList, IList<string>
    {
        /// <summary>
        /// Owning context, read only by AssertValid for the current option, its name and the
        /// message localizer.
        /// </summary>
        private OptionContext c;
        private List<string> values = new List<string>();

        internal OptionValueCollection(OptionContext c)
        {
            this.c = c;
        }

        void ICollection.CopyTo(Array array, int index)
        {
            (values as ICollection).CopyTo(array, index);
        }

        bool ICollection.IsSynchronized
        {
            get { return (values as ICollection).IsSynchronized; }
        }

        object ICollection.SyncRoot
        {
            get { return (values as ICollection).SyncRoot; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }

        int IList.Add(object value)
        {
            return (values as IList).Add(value);
        }

        bool IList.Contains(object value)
        {
            return (values as IList).Contains(value);
        }

        int IList.IndexOf(object value)
        {
            return (values as IList).IndexOf(value);
        }

        void IList.Insert(int index, object value)
        {
            (values as IList).Insert(index, value);
        }

        void IList.Remove(object value)
        {
            (values as IList).Remove(value);
        }

        void IList.RemoveAt(int index)
        {
            (values as IList).RemoveAt(index);
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        object IList.this[int index]
        {
            // Object reads go through the validated string indexer, while object writes go
            // straight to the list.
            get { return this[index]; }
            set { (values as IList)[index] = value; }
        }

        public void Add(string item)
        {
            values.Add(item);
        }

        public void Clear()
        {
            values.Clear();
        }

        public bool Contains(string item)
        {
            return values.Contains(item);
        }

        public void CopyTo(string[] array, int arrayIndex)
        {
            values.CopyTo(array, arrayIndex);
        }

        public bool Remove(string item)
        {
            return values.Remove(item);
        }

        public int Count
        {
            get { return values.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public IEnumerator<string> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        public int IndexOf(string item)
        {
            return values.IndexOf(item);
        }

        public void Insert(int index, string item)
        {
            values.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            values.RemoveAt(index);
        }

        /// <summary>
        /// Throws unless the index is a legal read. The context must have an Option, the index must
        /// be below MaxValueCount, and a Required option must already hold a value there. For
        /// example, with MaxValueCount 2 and one value stored, index 2 is out of range. Index 1
        /// throws OptionException with the localized missing-value text for a Required option, but
        /// passes for other types.
        /// </summary>
        void AssertValid(int index)
        {
            if (c.Option == null)
                throw new InvalidOperationException("OptionContext.Option is null.");
            if (index >= c.Option.MaxValueCount)
                throw new ArgumentOutOfRangeException("index");
            if (c.Option.OptionValueType == OptionValueType.Required &&
                    index >= values.Count)
                throw new OptionException(string.Format(
                                c.OptionSet.MessageLocalizer("Missing required value for option '{0}'."),
                                c.OptionName),
                        c.OptionName);
        }

        public string this[int index]
        {
            get
            {
                AssertValid(index);
                // Past the stored values, a non-required option reads as null instead of throwing,
                // so index 1 in the example above returns null.
                return index >= values.Count ? null : values[index];
            }
            set
            {
                // Writes skip AssertValid, so the list itself throws for an index at or beyond
                // Count.
                values[index] = value;
            }
        }

        public List<string> ToList()
        {
            return new List<string>(values);
        }

        public string[] ToArray()
        {
            return values.ToArray();
        }

        /// <summary>
        /// For values a and b this gives "a, b"; an empty collection gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return string.Join(", ", values.ToArray());
        }
    }
}
