using System.Collections.Generic;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.ItemWorks.AmmunitionGroupInfo.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.AmmunitionGroupInfo
{
    /// <summary>
    /// Represents a launcher for the AmmunitionGroupInfo.
    /// </summary>
    internal class AmmunitionGroupInfoLauncher: ScriptableObject
    {
        /// <summary>
        /// Serialized reference to the window prefab; OpenUiByPrefab is given this prefab.
        /// </summary>
        [SerializeField] private AmmunitionGroupInfoInstance prefab;
        
        /// <summary>
        /// Launches the AmmunitionGroupInfo window with the specified <see cref="AmmunitionGroupInfoContext"/>.
        /// </summary>
        /// <param name="context">The UI context for the AmmunitionGroupInfo window.</param>
        /// <param name="previousUiContexts">The previous UI contexts.</param>
        public void Launch(AmmunitionGroupInfoContext context, List<IAbstractUiContext> previousUiContexts)
        {
            // Run must follow opening, because the instance only gets its context and history in
            // Run.
            var uiManager = MainConvergence.Ask<IUiManager>();

            var uiForm = uiManager.OpenUiByPrefab(prefab);
            
            uiForm.Run(context, previousUiContexts);
        }
        
    }
}
