namespace ZenbeRix.MoneyItem.Scripts
{
    public enum MoneyType
    {
        /// <summary>
        /// Empty is pinned at 666 so it stays clear of the currency values counted up from zero;
        /// adding members after CrystalLittle keeps existing numbers.
        /// </summary>
        Empty = 666,
        /// <summary>
        /// CoinGold fixes the start at zero, so reordering the members below changes every stored
        /// or sent value.
        /// </summary>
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
        CrystalLittle
    }
}
