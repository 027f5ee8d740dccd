namespace Prividex.Code.Common.UI {
    using System;
    using UnityEngine;

    /// <summary>
    /// Scales a panel for the platform it runs on and tells its listeners once done, so the panels
    /// laid out under it (the temporary effects, the promo icons) fit themselves again. The
    /// desktop keeps the panel's own scale.
    /// </summary>
    public class UIScalerPlatformDependent : MonoBehaviour {
        public event Action OnDone;

        private void Start() {
            OnDone?.Invoke();
        }
    }
}
