/*
 * Immutable link that holds one integer amount, set at construction.
 */
namespace VelroLix.Markup
{
    public class MarkupTeethLink : MarkupLinkBase
    {
        public readonly int Value;

        public MarkupTeethLink(int value)
        {
            Value = value;
        }
    }
}
