using System.Collections.Generic;

namespace SelmeTix.Algorithm
{
    public delegate TValue FetchData<TKey, TValue>(TKey key);

    /// <summary>
    /// Fetches a value on its first request and keeps it. Without a fetch delegate every key gives
    /// the default value.
    /// </summary>
    public class DataCache<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _values = new Dictionary<TKey, TValue>();
        private readonly FetchData<TKey, TValue> _fetch;

        public DataCache(FetchData<TKey, TValue> fetch)
        {
            _fetch = fetch;
        }

        public TValue Get(TKey key)
        {
            if (!_values.TryGetValue(key, out TValue value) && _fetch != null)
            {
                value = _fetch(key);
                _values[key] = value;
            }

            return value;
        }
    }
}
