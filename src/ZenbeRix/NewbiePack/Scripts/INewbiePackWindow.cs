/*
 * Contract for a pack window that lists art ids with amounts, a cost and a buy URL, and raises
 * OnBought.
 */
using System;
using System.Collections.Generic;

namespace ZenbeRix.NewbiePack.Scripts
{
    public interface INewbiePackWindow
    {
        void Set(string description, List<(long artId, int amount)> arts, int cost, string buyUrl);
        event Action OnBought;
    }
}
