using System;

namespace FlashSubstitutes.flash.net
{
    /// <summary>The program's substitute for Flash's URLVariables: the name=value pairs of a query string, decoded.</summary>
    public class FlashURLVariables : FlashObject
    {
        public FlashURLVariables(string source = null)
        {
            if (string.IsNullOrEmpty(source)) return;
            foreach (var pair in source.Split('&'))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                this[Uri.UnescapeDataString(parts[0].Replace('+', ' '))] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "";
            }
        }
    }
}
