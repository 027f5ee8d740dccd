using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System;

namespace FlashSubstitutes
{
    /// <summary>
    /// The program's substitute for Flash's dynamic Object: values by key, null for a key never set. A foreach runs over its values (Flash's for each), LINQ over its key/value pairs.
    /// </summary>
    public class FlashObject : IEnumerable<KeyValuePair<object, object>>
    {
        private readonly Dictionary<object, object> _values = new Dictionary<object, object>();

        /// <summary>
        /// A value by key; on a subclass, a key that names one of its public fields or properties (the first letter's
        /// case aside, as the port capitalised them) reads and sets that member, as Flash's dynamic classes did.
        /// </summary>
        public object this[object key]
        {
            get
            {
                var member = memberOf(key);
                if (member is FieldInfo field) return field.GetValue(this);
                if (member is PropertyInfo property) return property.GetValue(this);
                return key != null && _values.TryGetValue(key, out var value) ? value : null;
            }
            set
            {
                var member = memberOf(key);
                if (member is FieldInfo field) field.SetValue(this, convert(value, field.FieldType));
                else if (member is PropertyInfo property) property.SetValue(this, convert(value, property.PropertyType));
                else _values[key] = value;
            }
        }

        private MemberInfo memberOf(object key)
        {
            if (!(key is string name) || name.Length == 0 || GetType() == typeof(FlashObject)) return null;
            var capitalised = char.ToUpperInvariant(name[0]) + name.Substring(1);
            return GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m =>
                (m.Name == name || m.Name == capitalised) && (m is FieldInfo || m is PropertyInfo p && p.CanWrite && p.GetIndexParameters().Length == 0));
        }

        private static object convert(object value, System.Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type == typeof(bool)) return value.IsTrue();
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public object[] Keys => _values.Keys.ToArray();

        public void Add(object key, object value) => _values[key] = value;

        public bool Remove(object key) => _values.Remove(key);

        public IEnumerator GetEnumerator() => _values.Values.GetEnumerator();

        IEnumerator<KeyValuePair<object, object>> IEnumerable<KeyValuePair<object, object>>.GetEnumerator() => _values.GetEnumerator();
    }
}
