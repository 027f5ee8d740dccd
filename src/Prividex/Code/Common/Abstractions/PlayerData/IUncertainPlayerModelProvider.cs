/*
 * Returns an IPlayerModel through a single parameterless getter.
 */
namespace Prividex.Code.Common.Abstractions.PlayerData
{
    public interface IUncertainPlayerModelProvider
    {
        IPlayerModel GetPlayerModel();
    }
}
