/*
 * A UI context value that carries one integer cooldown group id.
 */
using Prividex.Code.Modules.UI.UiContext.Abstractions;

namespace Prividex.Code.Modules.UI.ItemWorks.AmmunitionGroupInfo.Abstractions
{
    public struct AmmunitionGroupInfoContext : IAbstractUiContext
    {
        /// <summary>
        /// Defaults to 0 when never set.
        /// </summary>
        public int CooldownGroupId { get; set; }
    }
}
