/*
 * Value type holding a lot lifetime in seconds with its tax base and tax percent.
 */
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal struct AuctionLifetimeData
    {
        internal int Seconds { get; set; }
        internal int TaxBase { get; set; }
        internal decimal TaxPercent { get; set; }
    }
}
