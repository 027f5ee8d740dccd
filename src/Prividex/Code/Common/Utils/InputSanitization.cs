/*
 * Turns vertical tabs into newlines, then deletes every character the regex does not allow, such
 * as control characters other than tab, LF and CR. A null input throws.
 */
using System;

namespace Prividex.Code.Common.Utils {
	public static class InputSanitization {
		const char CharVerticalTab = (char) 0x0b;
		const char CharNewLine = '\n';

		public static string Sanitize(string input) {
			return Regex.Replace(input.Replace(CharVerticalTab, CharNewLine), String.Empty);
		}

		private static readonly System.Text.RegularExpressions.Regex Regex = new System.Text.RegularExpressions.Regex(@"[^\u0009\u000a\u000d\u0020-\uD7FF\uE000-\uFFFD\ud800-\udbff\udc00-\udfff]");
	}
}
