/*
 * Immutable link that holds one nick, stored as given.
 */
namespace VelroLix.Markup
{
    public class MarkupPrivateMessageLink : MarkupLinkBase
    {
        public readonly string Nick;

        public MarkupPrivateMessageLink(string nick)
        {
            Nick = nick;
        }
    }
}
