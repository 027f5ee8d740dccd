/*
 * Looks up a player by id and returns an IPlayerModel. That player's items are handed to a
 * separate callback as a list of IItemModel.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.PlayerData
{
    public interface IArbitraryPlayerInfoProvider
    {
        IPlayerModel GetArbitraryPlayerInfo(long playerId, Action<List<IItemModel>> itemsHandler);
    }
}
