/*
 * Wraps a named local shared object for typed reads and writes, flushing after each write and
 * after clear. writeString stores through Unity PlayerPrefs under the bare variable name and saves
 * immediately.
 */
using UnityEngine;
using FlashSubstitutes.flash.net;

namespace VelroLix.FlashRewrittenClassStructure.utils {
    public class SharedObj {
        private string _name;
        private FlashSharedObject _so;

        public SharedObj(string name, string localPath=null ) {
            _name = name;
            _so = FlashSharedObject.getLocal(name, localPath);
        }

        public void writeString(string varName, string value) {
            PlayerPrefs.SetString(varName, value);
            PlayerPrefs.Save();
        }

        public T read<T>(string varName) {
            // The stored value is cast to T, so a value of another type throws
            // InvalidCastException.
            return (T)_so.getData<T>()[varName];
        }
        public void write<T>(string varName, T value) {
            _so.getData<T>()[varName] = value;
            _so.flush();
        }
        public void clear() {
            _so.clear();
            _so.flush();
        }

        public FlashSharedObject.Data<T> getAll<T>() {
            return _so.getData<T>();
        }
    }
}
