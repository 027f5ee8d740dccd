namespace VelroLix
{
    /// <summary>A player's info as the location's containers hold it (PlayerInfo).</summary>
    public interface IPlayerInfo
    {
    }
}
