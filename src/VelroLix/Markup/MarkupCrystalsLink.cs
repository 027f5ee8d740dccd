/*
 * Immutable link that holds a decimal amount, fixed at construction.
 */
namespace VelroLix.Markup
{
    public class MarkupCrystalsLink : MarkupLinkBase
    {
        public readonly decimal Value;

        public MarkupCrystalsLink(decimal value)
        {
            Value = value;
        }
    }
}
