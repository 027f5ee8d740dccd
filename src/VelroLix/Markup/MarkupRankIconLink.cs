/*
 * Markup link for a rank icon, keyed by a race id and a rank id that are fixed at construction,
 * with a hint id that can be reassigned.
 */
namespace VelroLix.Markup
{
    public class MarkupRankIconLink : MarkupLinkBase
    {
        public readonly int RaceId;
        public readonly int RankId;
        public string HintId { get; set; }

        public MarkupRankIconLink(int raceId, int rankId, string hintId)
        {
            RaceId = raceId;
            RankId = rankId;
            HintId = hintId;
        }
    }
}
