using VelroLix.XmlModels.PromotionalIcons;

namespace VelroLix.PromotionalIcons
{
    /// <summary>
    /// Client-side copy of a URL element. A null Target means a request to the server.
    /// </summary>
    public class Url
    {
        public readonly string Target;
        public readonly string Text;
        public Url(VelroLix.XmlModels.PromotionalIcons.Url url)
        {
            Target = url.Target;
            Text = url.Text;
        }
    }
}
