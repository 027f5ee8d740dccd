namespace VelroLix.XmlModels.Rewards.Shop
{
    /// <summary>
    /// The medals' numbers as their model reads the player's money: a whole number of a decimal
    /// text, its fraction dropped ("12.5" gives 12, empty gives 0).
    /// </summary>
    public static class StringExtensions
    {
        public static int ToInt32(string value) => (int)value.ToFloat();
    }
}
