/*
 * Converts strings to numbers and booleans, treating null or empty as zero. Also repairs loosely
 * formed XML and compact JSON, wraps Unity URL escaping, and pads numbers with zeros. ToFloat and
 * ToDecimal share one culture, built lazily on first use, that copies the current culture but
 * forces '.' as the decimal separator. So "1.5" parses to 1.5 whatever the device locale.
 */
using System;
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Globalization;
using UnityEngine.Networking;
using NRandom = System.Random;


namespace VelroLix {
    public static class StringExtensions {

        /// <summary>
        /// CurrentCulture can be read-only, so it is cloned before its NumberFormat is changed. The
        /// clone is taken once, from the culture that is current at first use.
        /// </summary>
        private static Lazy<CultureInfo> _parsingCulture = new Lazy<CultureInfo>(() => {
            var culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ".";
            culture.NumberFormat.CurrencyDecimalSeparator = ".";
            return culture;
        });

        /// <summary>
        /// Keeps the first "&lt;root&gt;" and the last "&lt;/root&gt;" and drops every other copy
        /// of both tags. For example, "&lt;root&gt;a&lt;/root&gt;&lt;root&gt;b&lt;/root&gt;" is
        /// "&lt;root&gt;a&lt;/root&gt;b&lt;/root&gt;" after the first pass and
        /// "&lt;root&gt;ab&lt;/root&gt;" after the second. Text without a given tag passes through
        /// that pass unchanged.
        /// </summary>
        public static string RemoveDuplicateRootsFromXml(this string inputXml) {
            var arrayOfStrings = inputXml.Split(new string[] { "<root>" }, System.StringSplitOptions.None);
            var sb = new StringBuilder();
            if (arrayOfStrings.Length > 1) {
                for (int i = 0; i < arrayOfStrings.Length; i++) {
                    sb.Append(arrayOfStrings[i]);
                    if (i == 0) sb.Append("<root>");
                }
            }
            else
                sb.Append(inputXml);
            var xml = sb.ToString();
            sb.Clear();
            arrayOfStrings = xml.Split(new string[] { "</root>" }, System.StringSplitOptions.None);
            if (arrayOfStrings.Length > 1) {
                for (int i = 0; i < arrayOfStrings.Length; i++) {
                    sb.Append(arrayOfStrings[i]);
                    if (i == arrayOfStrings.Length - 1) sb.Append("</root>");
                }
            }
            else
                sb.Append(xml);
            return sb.ToString();
        }

        public static string Fmt(this string format, params object[] args) => string.Format(format, args);

        /// <summary>
        /// Null or empty gives 0. Any other text goes through Convert.ToInt32, which throws
        /// FormatException on non-numeric text and OverflowException outside the int range.
        /// </summary>
        public static int ToInt32(this string str) {
            return string.IsNullOrEmpty(str) ? 0 : Convert.ToInt32(str);
        }

        /// <summary>
        /// Negative numbers give 0 instead of failing, so "-5" gives 0.
        /// </summary>
        public static uint ToUInt32(this string str) {
            return string.IsNullOrEmpty(str) ? 0 : Convert.ToInt32(str) < 0 ? 0 : Convert.ToUInt32(str);
        }

        public static float ToFloat(this string str) {
            return string.IsNullOrEmpty(str) ? 0f : Convert.ToSingle(str, _parsingCulture.Value);
        }

        public static decimal ToDecimal(this string str) {
            return string.IsNullOrEmpty(str) ? decimal.Zero : Convert.ToDecimal(str, _parsingCulture.Value);
        }

        /// <summary>
        /// True for any nonzero integer text, such as "2" or "-1". Null, empty and "0" are false,
        /// and non-numeric text throws through ToInt32.
        /// </summary>
        public static bool ToBool(this string str) {
            return (!string.IsNullOrEmpty(str) && str.ToInt32() != 0 ? 1 : 0) == 1;
        }

        /// <summary>
        /// Cuts from the first occurrence of the name up to and including the next '",'. This suits
        /// a member whose value is a quoted string followed by a comma. With the name "a" given
        /// including its quotes, {"a":"1","a":"2"} becomes {"a":"2"}. A name that is not present
        /// gives index -1, and Substring then throws ArgumentOutOfRangeException.
        /// </summary>
        public static string RemoveDuplicateJSONMember(this string jsonCompactString, string dulicatedMemberName) {
            var index = jsonCompactString.IndexOf(dulicatedMemberName);
            var firstPart = jsonCompactString.Substring(0, index);
            var secondPart = jsonCompactString.Substring(index);
            var separatorIndex = secondPart.IndexOf("\",") + 2;
            var correctSecondPart = secondPart.Substring(separatorIndex);
            return firstPart + correctSecondPart;
        }

        /// <summary>
        /// Wraps bare tokens of compact JSON in quotes. A character outside a string opens a quote,
        /// which the next ':' closes for a key, or ',', '{' or '}' closes for a value. isKeyString
        /// flips at each ':' and returns to true after a value ends. Trace: {a:1,b:x} becomes
        /// {"a":"1","b":"x"}, so numbers come out as strings. Existing quotes only toggle inString.
        /// </summary>
        public static string AddQuotesForMembers(this string jsonCompactString) {
            var sb = new StringBuilder();
            var inString = false;
            var isKeyString = true;
            var quoteAdded = false;
            for (int i = 0; i < jsonCompactString.Length; i++) {
                var c = jsonCompactString[i];
                switch (c) {
                    case ',':
                    case '{':
                    case '}':
                        if (inString && quoteAdded) {
                            sb.Append('"');
                            inString = false;
                            quoteAdded = false;
                        }
                        sb.Append(c); if (!inString && !isKeyString) isKeyString = true;
                        break;
                    case ':':
                        if (inString && isKeyString) {
                            sb.Append('"');
                            inString = false;
                            quoteAdded = false;
                        }
                        sb.Append(c);
                        isKeyString = !isKeyString;
                        break;
                    case '"':
                        inString = !inString;
                        sb.Append(c);
                        break;
                    default:
                        if (!inString) {
                            sb.Append('"');
                            inString = true;
                            quoteAdded = true;
                        }
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        public static string UnEscapeURL(this string text) {
            return UnityWebRequest.UnEscapeURL(text);
        }

        /// <summary>
        /// Turns the '+' that UnityWebRequest.EscapeURL writes for spaces into %20.
        /// </summary>
        public static string EscapeURL(this string text) {
            return UnityWebRequest.EscapeURL(text).Replace("+", "%20");
        }

        /// <summary>
        /// Returns the non-space character at position index, counting from 0, as a one-character
        /// string; "a b c" with index 1 gives "b". Only ' ' is skipped, not tabs. Null, empty or an
        /// index past the end gives an empty string.
        /// </summary>
        public static string GetNonEmptySymbolAtIndex(this string text, int index) {
            var symbol = string.Empty;
            var spaceCount = 0;
            if (!string.IsNullOrEmpty(text)) {
                for (int i = 0; i < text.Length; i++) {
                    if (text[i] != ' ') {
                        if (spaceCount++ == index) {
                            symbol = text[i].ToString();
                            break;
                        }
                    }
                }
            }
            return symbol;
        }

        /// <summary>
        /// Left-pads with zeros to charactersCount characters, so 7 with 3 gives "007". Longer
        /// numbers are returned whole, because the pad count is then zero or negative.
        /// </summary>
        public static string Zerofy(this int value, int charactersCount) {
            var str = value.ToString();
            var sb = new StringBuilder();
            var count = charactersCount - str.Length;
            for (int i = 0; i < count; i++)
                sb.Append('0');
            sb.Append(str);
            return sb.ToString();
        }
    }
}
