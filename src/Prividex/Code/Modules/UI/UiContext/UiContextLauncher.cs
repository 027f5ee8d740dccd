/*
 * Routes a UI context by its runtime type, together with the list of earlier contexts, and
 * registers itself with MainConvergence for as long as the component exists.
 */
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.ItemWorks.AmmunitionGroupInfo.Abstractions;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.UI.UiContext
{
    internal class UiContextLauncher
        : MonoBehaviour, IUiContextLauncher
    {
        /// <summary>
        /// Listeners wired in the Inspector receive ammunition group contexts; with none attached,
        /// such launches do nothing.
        /// </summary>
        [SerializeField] private UnityEvent<AmmunitionGroupInfoContext, List<IAbstractUiContext>> onLaunchAmmunitionGroupInfo;

        private void Awake()
        {
            MainConvergence.Register(this);
        }

        private void OnDestroy()
        {
            // Unregistering here means a destroyed launcher is no longer handed out.
            MainConvergence.Unregister(this);
        }

        public void Launch(IAbstractUiContext context, List<IAbstractUiContext> previousUiContexts)
        {
            // Matching is by concrete type: item info goes to the IItemInfoUI asked from
            // MainConvergence.
            switch (context)
            {
                case ItemInfoContext ctx:
                    {
                        MainConvergence.Ask<IItemInfoUI>()
                            .Launch(ctx, previousUiContexts);

                        return;
                    }

                case AmmunitionGroupInfoContext ctx:
                    {
                        onLaunchAmmunitionGroupInfo.Invoke(ctx, previousUiContexts);

                        return;
                    }
            }

            // Any other context type, or null, ends here.
            throw new NotImplementedException();
        }
    }
}
