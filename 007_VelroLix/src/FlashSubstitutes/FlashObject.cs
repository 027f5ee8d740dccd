using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FlashSubstitutes
{
    /// <summary>
    /// The program's substitute for Flash's dynamic Object: values by key, null for a key never set. A foreach runs over its values (Flash's for each), LINQ over its key/value pairs.
    /// </summary>
    public class FlashObject : IEnumerable<KeyValuePair<object, object>>
    {
        private readonly Dictionary<object, object> _values = new Dictionary<object, object>();

        public object this[object key]
        {
            get => key != null && _values.TryGetValue(key, out var value) ? value : null;
            set => _values[key] = value;
        }

        public object[] Keys => _values.Keys.ToArray();

        public IEnumerator GetEnumerator() => _values.Values.GetEnumerator();

        IEnumerator<KeyValuePair<object, object>> IEnumerable<KeyValuePair<object, object>>.GetEnumerator() => _values.GetEnumerator();
    }
}
