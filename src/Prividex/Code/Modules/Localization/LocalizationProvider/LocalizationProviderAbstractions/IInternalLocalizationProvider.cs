/*
 * Declares the vocabulary and contract for the program's own localization: a fixed set of text
 * keys, the supported languages, and a provider interface. Callers read or set the current
 * language, get its locale code, subscribe to a change notification and look up text, either by
 * enum key or by plain string. The interface also inherits the start-up readiness contract of
 * IMustReadyOnApplicationStart.
 */
using System;
using Prividex.Code.Common.Interfaces;

namespace Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions {
    /// <summary>
    /// Ключи локализации внутренней сущности "Prividex".
    /// </summary>
    public enum InternalLocalizationKeys {
        /// <summary>
        /// Members have no explicit values, so they are numbered from zero in declaration order:
        /// ButtonYes is 0, ButtonNo is 1, ButtonOk is 2. Inserting, removing or reordering a member
        /// renumbers every member after it. That matters wherever a key is stored or compared as a
        /// number rather than by name.
        /// </summary>
        ButtonYes,
        ButtonNo,
        ButtonOk,
        ButtonToQuit,
        ButtonToUpdate,
        ButtonTryAgain,
        ButtonToPlay,
        ButtonToAgree,
        ButtonToDecline,
        ServerMain,
        ServerInternalTest,
        ServerExternalTest,
        ServerLocal,
        ErrorEarlyWeb,
        ErrorEarlyNonWeb,
        ErrorUnknown,
        ErrorConnection,
        ErrorAuthentication,
        ErrorUpdateCheck,
        ErrorUpdateDownload,
        UpdateRequired,
        WontWorkWithoutUpdate,
        UpdateFailedButWillWorkForNow,
        DownloadingUpdate,
        Authorization,
        OtherSignInMethods,
        LogInUsingSocialNetwork,
        OrEnterEMailAndPassword,
        Server,
        EMail,
        Password,
        YourEMail,
        EnterPassword,
        ToRemember,
        ChooseYourCharacter,
        EnterNickname,
        ButtonRegister,
        HumanMaleRaceNotes,
        HumanFemaleRaceNotes,
        DwarfMaleRaceNotes,
        DwarfFemaleRaceNotes,
        PpTouNotes,
        AlphaVersion,
        LogInToGame,
        ToLogIn,
        SteamInitFailed,
        SteamAuthFailed,
        ReadMore,
        ServerClosedTime,
        ServerClosed,
        MainScreenCopyright,
        ForgotPasswordQuestion,
        AboutGame,
        Library,
        Forum,
        MainScreenFirstSteps,
        MainScreenTopUpAccount,
        MainScreenSupport,
        PrivacyPolicy,
        TermsOfUse,
        MainScreenNewbieHelp,
        ConfirmPassword,
        RegistrationPasswordIsShort,
        RegistrationPasswordsMismatch,
        ButtonBack,
        SocialAuthAwaitMessage,
        CancelSocialAuthButton,
        ErrorConnectionVerbose,
        ErrorUnknownVerbose,
        Gate,
        CouldntFetchMainHostUrl,
        /// <summary>
        /// From here several keys share a line, but the numbering runs on unbroken. Yes is one
        /// greater than CouldntFetchMainHostUrl. It is a separate member from ButtonYes, with a
        /// different value, even though the names are close.
        /// </summary>
        Yes, No, Ok, Quit, UpdateButtonText, TryAgain,
        Register, Play, Yep, Nope, Main, Testing0,
        Testing1, Testing2, UnknownError, UnknownErrorCanRestart, UnknownErrorTitle, UnknownErrorCodeLabel,
        ConnectionErrorTitle, ConnectionErrorLabel, AuthenticationFailedLabel, UpdateDialogTitle, UpdateDialogBodyFail, UpdateDialogBodyMandatory,
        UpdateDialogBodyMandatoryUserCancel, UpdateDialogBodyMandatoryNoUpdate, UpdateDialogBodyDownloading, AuthTitle, AuthTemabarTitle, AuthHeader,
        AuthSocialsWarning, AuthEmailWarning, AuthServerSwitchLabel, AuthInputEmailPlaceholder, AuthInputPasswordPlaceholder, AuthInputUserNamePlaceholder,
        AuthInputNewPasswordPlaceholder, AuthInputPasswordConfirmPlaceholder, AuthRememberMe, AuthCharSelectTitle, AuthCharChosenNameTitle, AuthCharRaceHumanDescription,
        AuthCharRaceOrkDescription, AuthCharRaceDwarfDescription, AuthCharRaceElfDescription, AuthCharAgreement, AuthVersionPrefix, AuthLoginButton,
        AuthSteamError, AuthSteamNotLoggedError, InputLanguageOverrideWarning, MaintenanceStatusDetails, MaintenanceStatusEta, MainMenuCopyright,
        MainMenuLostPassword, MainMenuAboutGame, MainMenuLibrary, MainMenuForum, MainMenuGettingStarted, MainMenuBilling,
        MainMenuSupport, MainMenuPrivacy, MainMenuAgreement, CyclaeRestingHelp, PasswordPlaceholder, PasswordConfirmPlaceholder,
        AuthBackButton, ExternalAuthLabel, ExternalAuthButton, AuthTitleBar, CantReachMainServerText, SharedTextConnectionError,
        SharedTextConnectionErrorVerbose, SharedTextUnknownError, SharedTextUnknownErrorVerbose, ServerChoiceMain, ServerChoiceTest, ServerChoicePara,
        ServerChoiceLocal, ConnectionError, MsgAboutError,
        /// <summary>
        /// New keys are safest appended after this one, because that leaves the numbers of all
        /// existing keys unchanged. The trailing comma is legal in C#.
        /// </summary>
        InternetCheckFail,
    }
    
    /// <summary>
    /// The short names are aliases with the same values. NotSet and Unset are 0, En and English are
    /// 1, Ru and Russian are 2. Since 0 is the default, an unassigned Languages field reads as
    /// Unset. With aliases, Enum.ToString may return either name for the same value, so code should
    /// compare values and not their text.
    /// </summary>
    public enum Languages { Unset, English, Russian, NotSet = Unset, En = English, Ru = Russian }

    /// <summary>
    /// Interface members carry explicit public modifiers, which C# allows on interface members from
    /// version 8 on.
    /// </summary>
    public interface IInternalLocalizationProvider : IMustReadyOnApplicationStart {
        /// <summary>
        /// Текущий язык.
        /// </summary>
        public Languages GetLanguage();

        /// <summary>
        /// Изменить текущий язык на указанный.
        /// </summary>
        public void SetLanguage(Languages newLanguage);
        
        /// <summary>
        /// При изменении языка.
        /// </summary>
        public event Action OnLanguageChange;
        
        /// <summary>
        /// Код текущего выбранного языка.
        /// </summary>
        public string GetLocaleId();
        
        /// <summary>
        /// Получить локализованный текст по ключу.
        /// </summary>
        public string GetLocalizedString(InternalLocalizationKeys key);
        /// <summary>
        /// Overload that takes a free-form string instead of a member of InternalLocalizationKeys,
        /// so lookups are not limited to the names in that enum.
        /// </summary>
        public string GetLocalizedString(string key);
    }
}
