namespace VelroLix.Markup
{
    /// <summary>
    /// An "a" tag's link (or a bare http address in a message): the window it opens in and the address.
    /// </summary>
    public class MarkupALink : MarkupLinkBase
    {
        public readonly string Target;
        public readonly string Url;

        public MarkupALink(string target, string url)
        {
            Target = target;
            Url = url;
        }
    }
}
