using System;
using System.Collections;
using UnityEngine;

namespace FlashSubstitutes
{
    /// <summary>
    /// The program's substitutes for Flash's top-level functions and its truthiness rule.
    /// </summary>
    public static class FlashSubstitutes
    {
        /// <summary>Flash's truth of a value: null, false, 0, NaN and "" are false.</summary>
        public static bool IsTrue(this object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case string s: return s.Length > 0;
                case double d: return d != 0 && !double.IsNaN(d);
                case float f: return f != 0 && !float.IsNaN(f);
                case IConvertible c when !(value is char) && !(value is DateTime): return Convert.ToDecimal(c) != 0;
                case ICollection _: return true;
                default: return true;
            }
        }

        public static void trace(string message) => Debug.Log(message);

        /// <summary>Flash's parseInt: the leading integer of a string (0x for hexadecimal), NaN-free: 0 when none.</summary>
        public static int parseInt(object value, int radix = 10)
        {
            var s = Convert.ToString(value)?.Trim() ?? "";
            if (radix == 16 || s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) s = s.Substring(2);
                radix = 16;
            }
            var end = 0;
            if (end < s.Length && (s[end] == '-' || s[end] == '+')) end++;
            while (end < s.Length && Uri.IsHexDigit(s[end]) && (radix == 16 || char.IsDigit(s[end]))) end++;
            try { return Convert.ToInt32(s.Substring(0, end), radix); }
            catch (Exception) { return 0; }
        }

        public static string unescape(object value) => value == null ? null : Uri.UnescapeDataString(Convert.ToString(value));
    }
}
