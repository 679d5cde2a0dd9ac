// Stand-in for the Facebook C# SDK (not served here): only the members FBReader.Core calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Facebook
{
    /// <summary>
    /// A JSON object of the Graph answer; keys keep the order in which they were added.
    /// </summary>
    [Serializable]
    public class JsonObject : IDictionary<string, object>
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object this[string key]
        {
            get { return values[key]; }
            set
            {
                if (!values.ContainsKey(key)) keys.Add(key);
                values[key] = value;
            }
        }

        /// <summary>
        /// The boxed KeyValuePair&lt;string, object&gt; at that place.
        /// </summary>
        public object this[int index]
        {
            // The SDK's JsonObject returns the value itself from this indexer, so code relying on
            // the pair works only with this stub.
            get { return new KeyValuePair<string, object>(keys[index], values[keys[index]]); }
        }

        public ICollection<string> Keys { get { return keys.AsReadOnly(); } }
        public ICollection<object> Values { get { return keys.Select(k => values[k]).ToList(); } }
        public int Count { get { return keys.Count; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(string key, object value)
        {
            values.Add(key, value);
            keys.Add(key);
        }

        public void Add(KeyValuePair<string, object> item) { Add(item.Key, item.Value); }
        public bool ContainsKey(string key) { return values.ContainsKey(key); }
        public bool TryGetValue(string key, out object value) { return values.TryGetValue(key, out value); }

        public bool Remove(string key)
        {
            keys.Remove(key);
            return values.Remove(key);
        }

        public bool Remove(KeyValuePair<string, object> item) { return Contains(item) && Remove(item.Key); }

        public void Clear()
        {
            keys.Clear();
            values.Clear();
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            return values.ContainsKey(item.Key) && Equals(values[item.Key], item.Value);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            this.ToList().CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return keys.Select(k => new KeyValuePair<string, object>(k, values[k])).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
