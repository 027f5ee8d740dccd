/*
 * Holds per-UI settings as serialized fields set in the Unity inspector and exposes each one
 * through a read-only property of IUiMark, so other code can read how a UI is placed, closed and
 * shaded without being able to change it.
 */
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Common.Interfaces.UI;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Management
{
    public class UiMark : MonoBehaviour, IUiMark
    {
        [SerializeField] private Uis ui;
        [SerializeField] private UiLayers layer;
        
        /// <summary>
        /// Fields without an initializer start false; only closeOnGameStateChange and
        /// shadeClosesThisUi default to true when the component is added.
        /// </summary>
        [SerializeField] private bool persistent;
        [SerializeField] private bool closeOnGameStateChange = true;
        [SerializeField] private bool closeOtherNonPersistentUIs;
        [SerializeField] private bool shadeClosesThisUi = true;

        [SerializeField] private bool customCloseLogic;
        [SerializeField] private bool customDestroyLogic;
        
        [SerializeField] private bool transparentShade;
        [SerializeField] private bool shadeRaycastBypass;
        [SerializeField] private bool fadeShadeIn;
        [SerializeField] private bool fadeShadeOut;

        /// <summary>
        /// Getters return the stored values; nothing in this class writes to the fields after they
        /// are deserialized.
        /// </summary>
        public Uis Ui => ui;
        public UiLayers Layer => layer;
        public bool Persistent => persistent;
        public bool CloseOtherNonPersistentUIs => closeOtherNonPersistentUIs;
        public bool CloseOnGameStateChange => closeOnGameStateChange;
        public bool ShadeClosesThisUi => shadeClosesThisUi;
        public bool TransparentShade => transparentShade;
        public bool ShadeRaycastBypass => shadeRaycastBypass;
        public bool FadeShadeIn => fadeShadeIn;
        public bool FadeShadeOut => fadeShadeOut;
        public bool CustomCloseLogic => customCloseLogic;
        public bool CustomDestroyLogic => customDestroyLogic;
    }
}
