namespace Prividex.Code.Common.Abstractions.PlayerData
{
    /// <summary>
    /// Gives the model of the player who is signed in.
    /// </summary>
    public interface ICurrentPlayerModelProvider
    {
        IPlayerModel GetPlayerModel();
    }
}
