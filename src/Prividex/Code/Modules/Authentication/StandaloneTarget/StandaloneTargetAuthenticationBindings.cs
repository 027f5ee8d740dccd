/*
 * Gathers inspector-assigned references to the standalone sign-in, registration and character
 * screens (roots, inputs, buttons, dropdowns, a toggle group, a blocker, background images) and
 * exposes each through an internal read-only property. The component has no logic of its own;
 * other code reads these properties to drive the screens. Most properties return the serialized
 * reference unchanged, but the blocker is looked up on every read and the image list is copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.UI.DisposableImage.Abstractions;
using com.rensavik.Unity.UI.Toggle;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.Authentication.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Toggle = UnityEngine.UI.Toggle;
using ToggleGroup = com.rensavik.Unity.UI.Toggle.ToggleGroup;

namespace Prividex.Code.Modules.Authentication.StandaloneTarget
{
    /// <summary>
    /// Only useful once placed on a scene object with its fields set in the inspector; any field
    /// left unassigned makes its matching property return null.
    /// </summary>
    internal class StandaloneTargetAuthenticationBindings
    : MonoBehaviour
    {
        /// <summary>
        /// Holds a GameObject rather than the blocker itself, because Unity cannot serialize an
        /// interface-typed field; the IUIBlocker is fetched from it in the UIBlocker property.
        /// </summary>
        [SerializeField]
        private GameObject blockerGameObject;
        [SerializeField]
        private GameObject mainScreenRoot;
        [SerializeField]
        private GameObject registrationRoot;
        [SerializeField]
        private TMP_InputField loginInput;
        [SerializeField]
        private TMP_InputField passwordInput;
        [SerializeField]
        private Toggle rememberMeToggle;
        [SerializeField]
        private GameObject serverChoiceRoot;
        [SerializeField]
        private TMP_Dropdown serverChoiceDropdown;
        [SerializeField]
        private Button signInButton;
        [SerializeField]
        private Button registerButton;
        [SerializeField]
        private Button createCharacterButton;
        [SerializeField]
        private Button backToMainButton;
        [SerializeField]
        private List<SocialButton> socialButtons;
        [SerializeField]
        private ToggleGroup charactersToggleGroup;
        [SerializeField]
        private TMP_InputField registerNicknameInput;
        [SerializeField]
        private TMP_InputField registerEmailInput;
        [SerializeField]
        private TMP_InputField registerPassword1Input;
        [SerializeField]
        private TMP_InputField registerPassword2Input;
        [SerializeField]
        private GameObject registrationVisualBlocker;
        [SerializeField]
        private AbstractDisposableImage registrationBackgroundImage;
        [SerializeField]
        private AspectRatioFitter registrationBackgroundAspectRatioFitter;
        /// <summary>
        /// Each entry pairs a target image with a path string, letting the list of images to fill
        /// be edited in the inspector.
        /// </summary>
        [SerializeField]
        private List<ImagePathPair> registrationImagesToLoad;
        [SerializeField]
        private RegistrationChecker registrationChecker;
        [SerializeField]
        private LanguageSender languageSender;
        [SerializeField]
        private TMP_Dropdown gatewayChoiceDropdown;

        /// <summary>
        /// GetComponent runs on every read, so the lookup repeats each time; it yields null if the
        /// GameObject carries no IUIBlocker component.
        /// </summary>
        internal IUIBlocker UIBlocker => blockerGameObject.GetComponent<IUIBlocker>();
        internal GameObject MainScreenRoot => mainScreenRoot;
        internal GameObject RegistrationRoot => registrationRoot;
        internal TMP_InputField LoginInput => loginInput;
        internal TMP_InputField PasswordInput => passwordInput;
        internal Toggle RememberMeToggle => rememberMeToggle;
        internal GameObject ServerChoiceRoot => serverChoiceRoot;
        internal TMP_Dropdown ServerChoiceDropdown => serverChoiceDropdown;
        internal Button SignInButton => signInButton;
        internal Button RegisterButton => registerButton;
        internal Button CreateCharacterButton => createCharacterButton;
        internal Button BackToMainButton => backToMainButton;
        /// <summary>
        /// Returns the serialized list itself, so a caller that adds or removes buttons changes
        /// this component's own list.
        /// </summary>
        internal List<SocialButton> SocialButtons => socialButtons;
        internal ToggleGroup CharactersToggleGroup => charactersToggleGroup;
        internal GameObject RegistrationVisualBlocker => registrationVisualBlocker;
        internal TMP_InputField RegisterNicknameInput => registerNicknameInput;
        internal TMP_InputField RegisterEmailInput => registerEmailInput;
        internal TMP_InputField RegisterPassword1Input => registerPassword1Input;
        internal TMP_InputField RegisterPassword2Input => registerPassword2Input;

        /// <summary>
        /// ToList builds a new list on every read, so callers can reorder or drop entries without
        /// touching the serialized list; the ImagePathPair objects inside are shared, not
        /// duplicated.
        /// </summary>
        internal List<ImagePathPair> RegistrationImagesToLoad => registrationImagesToLoad.ToList();

        internal AbstractDisposableImage RegistrationBackgroundImage => registrationBackgroundImage;
        internal AspectRatioFitter RegistrationBackgroundAspectRatioFitter => registrationBackgroundAspectRatioFitter;
        internal RegistrationChecker RegistrationChecker => registrationChecker;
        internal LanguageSender LanguageSender => languageSender;
        internal TMP_Dropdown GatewayChoiceDropdown => gatewayChoiceDropdown;

        #region Внутренние классы

        /// <summary>
        /// Marked Serializable so Unity can store and show each pair as an element of the list
        /// field.
        /// </summary>
        [Serializable]
        internal class ImagePathPair
        {
            [SerializeField]
            private AbstractDisposableImage image;
            [SerializeField]
            private String path;
            /// <summary>
            /// Read-only accessors keep the inspector values unchangeable from code.
            /// </summary>
            internal AbstractDisposableImage Image => image;
            internal String Path => path;
        }

        #endregion
    }
}
