using System;
using System.Collections.Generic;

namespace SelmeTix.Algorithm
{
    /// <summary>
    /// A flag held by a set of users: it turns on with the first mark and off when the last user
    /// unmarks it, telling onChanged each time.
    /// </summary>
    public class SharedFlag
    {
        private readonly HashSet<object> _users = new HashSet<object>();
        private readonly Action<bool> _onChanged;

        public SharedFlag(Action<bool> onChanged)
        {
            _onChanged = onChanged;
        }

        public void Mark(object user)
        {
            if (_users.Add(user) && _users.Count == 1)
            {
                _onChanged?.Invoke(true);
            }
        }

        public void Unmark(object user)
        {
            if (_users.Remove(user) && _users.Count == 0)
            {
                _onChanged?.Invoke(false);
            }
        }
    }
}
