/*
 * Returns a player model for any player id, and passes that player's items to a callback as a
 * list.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.PlayerData
{
    public interface IArbitraryPlayerInfoProvider
    {
        IPlayerModel GetArbitraryPlayerInfo( long playerId, Action<List<IItemModel>> itemsHandler );
    }
}
