namespace VelroLix.Markup
{
    /// <summary>
    /// A message's sender link that starts a message addressed to that nick ("to[nick]").
    /// </summary>
    public class MarkupAddressedMessageLink : MarkupLinkBase
    {
        public readonly string Nick;

        public MarkupAddressedMessageLink(string nick)
        {
            Nick = nick;
        }
    }
}
