namespace Prividex.Code.Common.Interfaces.PlayerData
{
    /// <summary>
    /// Gives the model of the player who is logged in.
    /// </summary>
    public interface ICurrentPlayerModelProvider
    {
        IPlayerModel GetPlayerModel();
    }
}
