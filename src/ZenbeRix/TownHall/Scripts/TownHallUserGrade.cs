namespace ZenbeRix.TownHall.Scripts
{
    /// <summary>A clan member's grade in the town hall: a plain member unless the lobby names them.</summary>
    public enum TownHallUserGrade
    {
        Private,
        Chief,
        Creator,
        Assistant,
    }
}
