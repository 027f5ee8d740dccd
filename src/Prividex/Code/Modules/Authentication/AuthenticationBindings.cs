/*
 * Holds the sign-in screen's widgets, set in the inspector, so that AuthenticationView and
 * AuthenticationController work on the same inputs, buttons and dropdown.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Modules.Authentication.Common;


namespace Prividex.Code.Modules.Authentication
{
    internal class AuthenticationBindings : MonoBehaviour
    {
        /// <summary>
        /// Parent of the server dropdown; it is hidden when the view's IsProduction is set to true.
        /// </summary>
        [SerializeField] internal GameObject serverChoiceRoot;
        [SerializeField] internal TMP_InputField loginInput;
        [SerializeField] internal TMP_InputField passwordInput;
        [SerializeField] internal Toggle rememberMeToggle;
        [SerializeField] internal Button okButton;
        [SerializeField] internal TMP_Dropdown serverChoiceDropdown;
        [SerializeField] internal List<SocialButton> socialButtons;
        [SerializeField] internal GameObject blockerGameObject;
    }
}
