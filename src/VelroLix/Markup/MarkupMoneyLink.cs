/*
 * Immutable link that holds one integer amount, set at construction.
 */
namespace VelroLix.Markup
{
    public class MarkupMoneyLink : MarkupLinkBase
    {
        public readonly int Value;

        public MarkupMoneyLink(int value)
        {
            Value = value;
        }
    }
}
