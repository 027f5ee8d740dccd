/*
 * Link that keeps the caller's list by reference, so later edits to that list show through here.
 */
using System.Collections.Generic;

namespace VelroLix.Markup
{
    public class MarkupJsActionLink : MarkupLinkBase
    {
        public readonly List<string> Parameters;

        public MarkupJsActionLink(List<string> parameters)
        {
            Parameters = parameters;
        }
    }
}
