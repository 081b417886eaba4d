// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's client library): a Dictionary<object, object>
// whose indexer gives null for a missing key and whose foreach yields DictionaryEntry, as the game's
// property code expects.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }

        public Hashtable(int capacity) : base(capacity) { }

        /// <summary>Reading a missing key gives null; writing adds or replaces.</summary>
        public new object this[object key]
        {
            get
            {
                object value;
                if (key != null && TryGetValue(key, out value)) return value;
                return null;
            }
            set { base[key] = value; }
        }

        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            return new DictionaryEntryEnumerator(((IDictionary)this).GetEnumerator());
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            bool first = true;
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
            {
                if (!first) sb.Append(", ");
                first = false;
                sb.Append('(').Append(pair.Key == null ? "null" : pair.Key.GetType().Name).Append(')').Append(pair.Key)
                  .Append("=(").Append(pair.Value == null ? "null" : pair.Value.GetType().Name).Append(')').Append(pair.Value);
            }
            return sb.Append('}').ToString();
        }
    }

    /// <summary>Enumerates a Hashtable as DictionaryEntry values.</summary>
    public class DictionaryEntryEnumerator : IEnumerator<DictionaryEntry>
    {
        private readonly IDictionaryEnumerator inner;

        public DictionaryEntryEnumerator(IDictionaryEnumerator original) { inner = original; }

        public DictionaryEntry Current { get { return (DictionaryEntry)inner.Current; } }
        object IEnumerator.Current { get { return inner.Current; } }
        public bool MoveNext() { return inner.MoveNext(); }
        public void Reset() { inner.Reset(); }
        public void Dispose() { }
    }
}
