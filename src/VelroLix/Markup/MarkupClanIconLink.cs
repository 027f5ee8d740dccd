/*
 * Markup link holding a clan icon id, fixed at construction, and a hint id that can be reassigned.
 */
namespace VelroLix.Markup
{
    public class MarkupClanIconLink : MarkupLinkBase
    {
        public readonly int Id;
        public string HintId { get; set; }

        public MarkupClanIconLink(int id, string hintId)
        {
            Id = id;
            HintId = hintId;
        }
    }
}
