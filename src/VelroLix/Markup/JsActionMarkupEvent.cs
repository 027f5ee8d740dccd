using System.Collections.Generic;

namespace VelroLix.Markup
{
    /// <summary>
    /// A jsaction tag's parameters ("&lt;jsaction|reloadFrame|backpack.reload&gt;"), each a chat command.
    /// </summary>
    public class JsActionMarkupEvent : IMarkupEvent
    {
        public readonly List<string> Parameters;

        public JsActionMarkupEvent(List<string> parameters)
        {
            Parameters = parameters;
        }

        public override string ToString() => "JsActionMarkupEvent: " + string.Join("|", Parameters);
    }
}
