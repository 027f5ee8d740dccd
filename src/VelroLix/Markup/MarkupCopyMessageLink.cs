/*
 * Immutable link that wraps one string, stored as given and possibly null.
 */
namespace VelroLix.Markup
{
    public class MarkupCopyMessageLink : MarkupLinkBase
    {
        public readonly string String;

        public MarkupCopyMessageLink(string str)
        {
            String = str;
        }
    }
}
