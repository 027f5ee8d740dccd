/*
 * Answers a close call by finding the registered item info UI through MainConvergence and closing
 * it, and registers itself with MainConvergence while this component exists.
 */
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo {
    internal class ItemInfoUICloseCallResponder : MonoBehaviour, ICloseCallUiResponder {

        private void Awake() {
            MainConvergence.Register(this);
        }

        private void OnDestroy() {
            MainConvergence.Unregister(this);
        }

        public void RespondToCloseCall() {
            MainConvergence.Ask<IItemInfoUI>().Close();
        }
    }
}
