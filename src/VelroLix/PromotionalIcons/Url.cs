/*
 * Read-only copy of a promo icon URL's Target and Text, taken from its source.
 */
namespace VelroLix.PromotionalIcons
{
    public class Url
    {
        public readonly string Target;
        public readonly string Text;
        public Url(ZenbeRix.PromoIcons.Scripts.Url url)
        {
            Target = url.Target;
            Text = url.Text;
        }
    }
}
