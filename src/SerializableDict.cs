using System.Collections.Generic;

namespace TeldaLin
{
    /// <summary>
    /// A dictionary kept as a list of entries, so Unity can serialize it.
    /// </summary>
    [System.Serializable]
    public class SerializableDict<K, V>
    {
        [System.Serializable]
        public class KeyValueEntry
        {
            public K key;
            public V value;
        }

        public List<KeyValueEntry> entries = new List<KeyValueEntry>();

        public int IndexOfKey(K key)
        {
            return entries.FindIndex(entry => EqualityComparer<K>.Default.Equals(entry.key, key));
        }

        public bool ContainsKey(K key)
        {
            return IndexOfKey(key) >= 0;
        }

        /// <summary>
        /// Setting a key that is present replaces its value; a new key is added at the end.
        /// </summary>
        public V this[K key]
        {
            get { return entries[IndexOfKey(key)].value; }
            set
            {
                int index = IndexOfKey(key);
                if (index < 0)
                {
                    entries.Add(new KeyValueEntry { key = key, value = value });
                }
                else
                {
                    entries[index].value = value;
                }
            }
        }
    }
}
