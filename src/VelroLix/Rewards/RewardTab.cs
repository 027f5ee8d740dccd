namespace VelroLix.Rewards
{
    /// <summary>
    /// The medals screen's tabs: permanent medals, permanent achievements, and the medals and
    /// achievements bought by the hour.
    /// </summary>
    public enum RewardTab
    {
        PermanentMedals,
        PermanentAchievements,
        TemporaryMedalsAndAchievements,
    }
}
