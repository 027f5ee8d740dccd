namespace VelroLix.Rewards.BuyMedalWindow
{
    /// <summary>
    /// How a medal is paid: with crystals (0), or with its own item (the medal's art, "art_buy").
    /// </summary>
    public enum PaymentOption
    {
        Crystals,
        Coins,
    }
}
