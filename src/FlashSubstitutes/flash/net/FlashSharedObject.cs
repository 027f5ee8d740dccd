using System;
using System.Collections.Generic;
using UnityEngine;

namespace FlashSubstitutes.flash.net
{
    /// <summary>
    /// The program's substitute for Flash's local SharedObject: values by name, kept in PlayerPrefs (as text, under
    /// the object's name) once flushed and read back as the type asked; getLocal gives the one object of a name.
    /// </summary>
    public class FlashSharedObject
    {
        private static readonly Dictionary<string, FlashSharedObject> _locals = new Dictionary<string, FlashSharedObject>();

        private readonly string _name;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public FlashSharedObject(string name = "default")
        {
            _name = name;
        }

        public static FlashSharedObject getLocal(string name, string localPath = null)
        {
            var key = (localPath ?? "") + "/" + name;
            if (!_locals.TryGetValue(key, out var so)) _locals[key] = so = new FlashSharedObject(key);
            return so;
        }

        public Data<T> getData<T>() => new Data<T>(this);

        public void flush()
        {
            foreach (var pair in _values)
                PlayerPrefs.SetString(prefsKey(pair.Key), Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture));
            PlayerPrefs.Save();
        }

        public void clear()
        {
            foreach (var name in _values.Keys) PlayerPrefs.DeleteKey(prefsKey(name));
            _values.Clear();
        }

        private string prefsKey(string name) => "SharedObject" + _name + "/" + name;

        /// <summary>The object's values read as T: null for a name never set.</summary>
        public class Data<T>
        {
            private readonly FlashSharedObject _so;

            public Data(FlashSharedObject so)
            {
                _so = so;
            }

            public object this[string name]
            {
                get
                {
                    if (_so._values.TryGetValue(name, out var value)) return value;
                    if (!PlayerPrefs.HasKey(_so.prefsKey(name))) return null;
                    return _so._values[name] = Convert.ChangeType(PlayerPrefs.GetString(_so.prefsKey(name)), typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                }
                set => _so._values[name] = value;
            }
        }
    }
}
