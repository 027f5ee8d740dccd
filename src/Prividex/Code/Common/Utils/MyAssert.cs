/*
 * Thin wrappers that pass each call unchanged to UnityEngine.Assertions.Assert. They offer generic
 * overloads for reference types and UnityEngine.Object overloads for the forms that take a
 * message.
 */
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

namespace Prividex.Code.Common.Utils {
    public static class MyAssert {
        /// <summary>
        /// The Assert methods are conditional on UNITY_ASSERTIONS, but these wrappers are not. So
        /// the wrapper call and its arguments are still evaluated in builds where the check itself
        /// is removed.
        /// </summary>
        public static void IsNull<T>(T value) where T : class {
            Assert.IsNull(value);
        }

        public static void IsNull<T>(T value, string message) where T : class {
            Assert.IsNull(value, message);
        }

        public static void IsNull(Object value, string message) {
            Assert.IsNull(value, message);
        }

        public static void IsNotNull<T>(T value) where T : class {
            Assert.IsNotNull(value);
        }

        public static void IsNotNull<T>(T value, string message) where T : class {
            Assert.IsNotNull(value, message);
        }

        public static void IsNotNull(Object value, string message) {
            Assert.IsNotNull(value, message);
        }

        public static void IsFalse(bool condition) {
            Assert.IsFalse(condition);
        }

        public static void IsFalse(bool condition, string message) {
            Assert.IsFalse(condition, message);
        }

        public static void IsTrue(bool condition) {
            Assert.IsTrue(condition);
        }

        public static void IsTrue(bool condition, string message) {
            Assert.IsTrue(condition, message);
        }
    }
}
