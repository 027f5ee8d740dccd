/*
 * Player model provider for character info that adds UpdatePlayerModel, which returns an
 * IPlayerModel.
 */
using Prividex.Code.Common.Interfaces.PlayerData;

namespace Prividex.Code.Common.Interfaces.UI.CharacterInfo
{
    public interface ICharacterInfoProvider : IUncertainPlayerModelProvider
    {
        IPlayerModel UpdatePlayerModel();
    }
}
