/*
 * Lists the currency kinds, and many of the names are aliases that share one underlying value.
 */
namespace ZenbeRix.MoneyItem.Scripts
{
    public enum MoneyType
    {
        /// <summary>
        /// Empty is explicitly 666, so CoinGold restarts the numbering at 0 and the members after
        /// it count up: CoinSilver is 1, Crystal 3, Valor 7 and CrystalLittle 16. As a result,
        /// default(MoneyType) is CoinGold, not Empty.
        /// </summary>
        Empty = 666,
        CoinGold = 0,
        CoinSilver,
        CoinCopper,
        Crystal,
        TeethGold,
        TeethSilver,
        TeethCopper,
        Valor,
        ReputationHuman,
        ReputationDwarf,
        Experience,
        NameCoin,
        CoinGoldLittle,
        CoinSilverLittle,
        CoinCopperLittle,
        Frags,
        CrystalLittle,
        /// <summary>
        /// Each alias below takes its target's value, for example Gold equals Crystal (3), not
        /// CoinGold (0). Enum.ToString may return any name that shares the value, and a switch
        /// cannot tell an alias from its target.
        /// </summary>
        Gold1 = CoinGold,
        Gold2 = CoinSilver,
        Gold3 = CoinCopper,
        Teeth1 = TeethGold,
        Teeth2 = TeethSilver,
        Teeth3 = TeethCopper,
        Prem1 = Crystal,
        GameGold = CoinGold,
        Silver = CoinSilver,
        Bronze = CoinCopper,
        RealGold = Crystal,
        GUILD = CoinGold,
        SILVER = CoinSilver,
        COPPER = CoinCopper,
        STAMP_GUILD = TeethGold,
        STAMP_SILVER = TeethSilver,
        STAMP_COPPER = TeethCopper,
        CRISTALS = Crystal,
        Gold = Crystal,
        Money = CoinGold,
        /// <summary>
        /// A currency with no icon of its own (the daily bonus shows its picture beside the amount).
        /// </summary>
        Alien = Empty,
    }
}
