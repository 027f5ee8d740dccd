/*
 * Immutable link that carries an item's id, name, HTML color string, quantity and two long
 * identifiers, all fixed at construction.
 */
namespace VelroLix.Markup
{
    public class MarkupArtLink : MarkupLinkBase
    {
        public readonly int Id;
        public readonly string Name;
        public readonly string ColorHtmlString;
        public readonly int Quantity;
        public readonly long Iid;
        public readonly long Uid;

        /// <summary>
        /// Copies each argument as given, with no checks, so nulls or negative quantities pass
        /// through.
        /// </summary>
        public MarkupArtLink(int id, string name, string colorHtmlString, int quantity, long iid, long uid)
        {
            Id = id;
            Name = name;
            ColorHtmlString = colorHtmlString;
            Quantity = quantity;
            Iid = iid;
            Uid = uid;
        }
    }
}
