/*
 * Fixes the data cache key to uint and passes the Lua-backed fetch function to the base cache.
 */
using SelmeTix.Algorithm;
using XLua;

namespace ImmortalSword.XLua.Data
{
    public class Cache<T> : DataCache<uint, T>
    {
        public Cache(FetchData<uint, T> fetchData) : base(fetchData)
        {
        }
    }
}
