using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.Authentication.StandaloneTarget
{
    /// <summary>
    /// Checks the registration form as it is typed and shows what is missing beside each field; the server checks
    /// the form again when the character is created and answers with its own error.
    /// </summary>
    internal class RegistrationChecker : MonoBehaviour
    {
        [SerializeField] private AbstractConvergence convergence;
        [SerializeField] private TextMeshProUGUI nicknameHint;
        [SerializeField] private TextMeshProUGUI emailHint;
        [SerializeField] private TextMeshProUGUI passwordsHint;
        [SerializeField] private int minimalPasswordLength = 6;

        internal void CheckNickname(string mainHostUrl, string nickname)
        {
            nicknameHint.text = string.IsNullOrWhiteSpace(nickname) ? Localize(InternalLocalizationKeys.EnterNickname) : "";
        }

        internal void CheckEmail(string mainHostUrl, string email)
        {
            emailHint.text = email == null || !email.Contains("@") ? Localize(InternalLocalizationKeys.YourEMail) : "";
        }

        internal void CheckPasswords(string password1, string password2)
        {
            passwordsHint.text = (password1 ?? "").Length < minimalPasswordLength
                ? Localize(InternalLocalizationKeys.RegistrationPasswordIsShort)
                : password1 != password2 ? Localize(InternalLocalizationKeys.RegistrationPasswordsMismatch) : "";
        }

        private string Localize(InternalLocalizationKeys key) =>
            convergence.Ask<IInternalLocalizationProvider>().GetLocalizedString(key);
    }
}
