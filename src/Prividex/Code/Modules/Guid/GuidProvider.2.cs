/*
 * Makes a fresh random Guid when the component wakes, then returns that same value on each later
 * call.
 */
using com.rensavik.Unity.Converged;
using System;

namespace Prividex.Code.Modules.Guid {
    internal partial class GuidProvider : ConvergedMonoBehaviour {
        protected override void Awake() {
            base.Awake();
            this.guid = System.Guid.NewGuid();
        }

        public System.Guid GetRuntimeWideGuid() => this.guid;
    }
}
