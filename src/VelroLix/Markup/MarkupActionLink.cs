namespace VelroLix.Markup
{
    /// <summary>
    /// An onclick="showSysWnd(...)" link: the action's address.
    /// </summary>
    public class MarkupActionLink : MarkupLinkBase
    {
        public readonly string Link;

        public MarkupActionLink(string link)
        {
            Link = link;
        }
    }
}
