namespace ZenbeRix.TownHall.Scripts.TownHallRegistration
{
    /// <summary>A registration picture: the clan's crest (arms) or its small icon.</summary>
    public enum TownHallRegistrationImageType
    {
        Arm,
        Icon,
    }
}
