/*
 * Finds an instance method by name, public or non-public, on the type and then on each base type
 * until one matches, returning null if none does. The walk is needed because GetMethod with
 * NonPublic does not return private methods declared in base classes.
 */
using System;
using System.Reflection;

namespace VelroLix {
    public static class ReflectionExtensions {
        public static MethodInfo GetMethodInfoInAnInstance(this Type type, string methodName) {
            while (type != null) {
                var mi = type.GetMethodInfoInAClass(methodName);
                if (mi != null)
                    return mi;
                type = type.BaseType;
            }
            return null;
        }

        public static MethodInfo GetMethodInfoInAClass(this Type type, string methodName) {
            // GetMethod throws AmbiguousMatchException when one class has several overloads with
            // this name.
            return type.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        }
    }
}
