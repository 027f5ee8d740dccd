namespace ZenbeRix.TownHall.Scripts.TownHallRegistration
{
    /// <summary>
    /// The clan registration entry's state, the number the server sends (the code names none of them).
    /// </summary>
    public enum TownHallEntryState
    {
    }
}
