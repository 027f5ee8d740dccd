namespace VelroLix.Markup
{
    /// <summary>
    /// Indices of the money icons in the chat text's sprite asset (the parser writes them as &lt;sprite=N&gt;).
    /// </summary>
    public enum IconsMap
    {
        GoldCoin,
        SilverCoin,
        BronzeCoin,
        GoldTeeth,
        SilverTeeth,
        BronzeTeeth,
        Crystals,
    }
}
