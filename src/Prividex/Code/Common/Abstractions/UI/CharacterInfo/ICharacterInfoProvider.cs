/*
 * Adds UpdatePlayerModel, which returns a player model, to the uncertain model provider.
 */
using Prividex.Code.Common.Abstractions.PlayerData;

namespace Prividex.Code.Common.Abstractions.UI.CharacterInfo
{
    public interface ICharacterInfoProvider : IUncertainPlayerModelProvider
    {
        IPlayerModel UpdatePlayerModel();
    }
}
