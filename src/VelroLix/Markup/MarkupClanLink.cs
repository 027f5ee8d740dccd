/*
 * Immutable link that holds only an integer clan id, set once.
 */
namespace VelroLix.Markup
{
    public class MarkupClanLink : MarkupLinkBase
    {
        public readonly int Id;

        public MarkupClanLink(int id)
        {
            Id = id;
        }
    }
}
