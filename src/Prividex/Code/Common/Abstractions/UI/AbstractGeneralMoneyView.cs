using UnityEngine;

namespace Prividex.Code.Common.Abstractions.UI
{
    /// <summary>
    /// MonoBehaviour counterpart to IGeneralMoneyView; it takes the same four currency values, with
    /// crystals passed as decimal.
    /// </summary>
    public abstract class AbstractGeneralMoneyView : MonoBehaviour
    {
        /// <summary>
        /// Crystals are decimal, while the other currencies are whole numbers; those not given are 0.
        /// </summary>
        public abstract void UpdateFromValues(long coins, decimal crystals = 0, long chests = 0, long eliteChests = 0);

        public abstract bool ShowCoinGroup { get; set; }

        public abstract bool ShowPremiumGroup { get; set; }

        public abstract bool ShowTeethGroup { get; set; }

        public abstract bool ShowArticuleGroup { get; set; }
    }
}
