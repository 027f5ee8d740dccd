/*
 * Serves fixed user-interface text in the current language and decides that language from a stored
 * integer setting, falling back to the device's system language when the setting holds NotSet.
 * Awake registers the component with the convergence. ReadyUp then asks the convergence for
 * ISettings and either initialises at once or waits for the settings' OnReady. InitModule
 * subscribes to changes of the language setting, resolves the language, sets IsReady and raises
 * OnReady. Later changes arrive through the setting, whether written by SetLanguage or elsewhere.
 * Each change re-resolves the language, raises OnLanguageChange and then notifies every
 * IInternalLanguageChangeResponder the convergence returns. Text lookups switch first on the key
 * and then on the language, with the key's name as the fallback.
 */
using System;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions;
using com.rensavik.Unity.Convergence.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Localization.LocalizationProvider
{
    /// <summary>
    /// Unity component that acts as the built-in text provider. Its language state lives only in
    /// currentLanguage, and nothing but ProcessLanguageSettings changes that field. The other
    /// interfaces give it the ready protocol: ReadyUp starts initialisation, and IsReady together
    /// with OnReady report when it is done.
    /// </summary>
    internal class InternalLocalizationProvider : MonoBehaviour, IInternalLocalizationProvider, IMustReadyOnApplicationStart, IReady
    {
        /// <summary>
        /// Inspector-assigned hub used for three things: registering this component, looking up
        /// ISettings, and finding language-change responders. Awake and HandleLanguageSettingChange
        /// call it without a null check, so it has to be assigned before the component wakes.
        /// OnDestroy is the only place that tolerates a missing reference.
        /// </summary>
        [SerializeField]
        private AbstractConvergence convergence;

        /// <summary>
        /// Holds default(Languages) until ProcessLanguageSettings first runs. After that it holds
        /// Ru or En when the stored value is NotSet. Any other stored value is kept as cast.
        /// GetLocaleId and GetLocalizedString both read this field directly, so calls made before
        /// readiness see the default value.
        /// </summary>
        private Languages currentLanguage;
        /// <summary>
        /// Filled in ReadyUp and may be null when the convergence offers no ISettings. Every later
        /// use is null-conditional, so without settings the language comes only from the system
        /// language and SetLanguage has no effect.
        /// </summary>
        private ISettings settings;

        /// <summary>
        /// Raised at the end of InitModule, after IsReady is already true and the language is
        /// resolved. Handlers can therefore read GetLanguage or GetLocalizedString straight away.
        /// </summary>
        public event Action OnReady;
        /// <summary>
        /// Raised by every ProcessLanguageSettings run, including the first one during
        /// initialisation and runs where the resolved language did not actually change. Subscribers
        /// should treat it as "refresh text" rather than as proof of a difference.
        /// </summary>
        public event Action OnLanguageChange;
        /// <summary>
        /// Set only in InitModule and never reset. It becomes true before OnReady fires.
        /// </summary>
        public bool IsReady { get; private set; }

        /// <summary>
        /// Registration happens in Awake so the component is known to the convergence before any
        /// Start-time code runs. The convergence field must already be set here, because it is used
        /// without a null check.
        /// </summary>
        private void Awake()
        {
            convergence.Register(this);
        }

        /// <summary>
        /// Mirrors the registration made in Awake. The null-conditional call keeps destruction from
        /// throwing when the reference is missing.
        /// </summary>
        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        /// <summary>
        /// Initialises right away when there is no settings service or when it is already ready.
        /// Otherwise it defers initialisation by subscribing InitModule to settings.OnReady. That
        /// subscription is not removed here. Either path ends in InitModule, which is where the
        /// language is first resolved.
        /// </summary>
        public void ReadyUp()
        {
            // The code below allows for Ask returning null, which means no settings service is
            // available.
            settings = convergence.Ask<ISettings>();
            // A null service counts as "nothing to wait for", so initialisation proceeds and the
            // language comes from the system-language fallback.
            if (settings == null || settings.IsReady)
            {
                InitModule();
                return;
            }

            // Deferred path: the language remains at its default and IsReady stays false until the
            // settings raise OnReady.
            settings.OnReady += InitModule;
        }

        /// <summary>
        /// Turns the stored integer into currentLanguage. Only NotSet triggers the system-language
        /// fallback. Every other stored value is cast and kept, including values that match no
        /// named Languages member. For such values GetLocaleId throws and GetLocalizedString
        /// returns key names.
        /// </summary>
        private void ProcessLanguageSettings()
        {
            // A missing settings service yields 0. The cast that follows means 0 maps to whatever
            // Languages member has that value.
            var language = settings?.GetSetting(IntSettings.Language) ?? 0;
            currentLanguage = (Languages)language;
            // Example: the stored value is NotSet and the device reports SystemLanguage.German, so
            // the default branch picks En. A device reporting Russian gets Ru. When Ru or En is
            // stored, it is used as-is whatever the device language.
            if (currentLanguage == Languages.NotSet)
            {
                // Application.systemLanguage is Unity's report of the operating system language.
                // It is read on every pass through here, not cached, so the choice is made again
                // each time the setting is NotSet.
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Russian:
                        currentLanguage = Languages.Ru;
                        break;
                    // English gets its own case even though it gives the same result as the
                    // default branch.
                    case SystemLanguage.English:
                        currentLanguage = Languages.En;
                        break;
                    // Every system language other than Russian and English resolves to En, so
                    // English is the effective fallback language.
                    default:
                        currentLanguage = Languages.En;
                        break;
                }
            }

            // Fires after currentLanguage is updated, so subscribers already observe the new
            // value.
            OnLanguageChange?.Invoke();
        }

        /// <summary>
        /// Change handler registered with the settings for the language key. It ignores newValue
        /// and re-reads the setting through ProcessLanguageSettings, which keeps the NotSet
        /// fallback in one place. Example: another caller stores NotSet on a Russian-language
        /// device; this handler then resolves Ru.
        /// </summary>
        private void HandleLanguageSettingChange(int newValue)
        {
            // The local state must be updated first. The responders called next may read
            // GetLanguage or GetLocalizedString and need to see the new language.
            ProcessLanguageSettings();
            // Looks up responders at the time of each change instead of caching them, so
            // components registered after initialisation are included. They are notified after
            // OnLanguageChange, in the order AskAll returns them.
            convergence.AskAll<IInternalLanguageChangeResponder>().ForEach(responder => responder.RespondToInternalLanguageChange());
        }

        /// <summary>
        /// Runs either directly from ReadyUp or later from settings.OnReady. The order of steps
        /// matters. Subscribing first means a change made later on still reaches
        /// HandleLanguageSettingChange. Processing before setting IsReady means no one sees the
        /// component as ready while the language is unresolved.
        /// </summary>
        private void InitModule()
        {
            // Skipped when there is no settings service. The language then never changes after
            // initialisation.
            settings?.AddSettingChangeHandler(IntSettings.Language, HandleLanguageSettingChange);

            ProcessLanguageSettings();

            // Readiness is declared only after currentLanguage has been resolved.
            IsReady = true;
            OnReady?.Invoke();
        }

        /// <summary>
        /// Returns the cached language without re-reading the setting. Before initialisation this
        /// is default(Languages).
        /// </summary>
        public Languages GetLanguage()
        {
            return currentLanguage;
        }

        /// <summary>
        /// Maps the language to a two-letter locale code. Example: Ru gives "ru" and En gives "en".
        /// </summary>
        public string GetLocaleId()
        {
            switch (currentLanguage)
            {
                // Only these two languages have locale codes. NotSet, or any other value, reaches
                // the default branch and throws.
                case Languages.Ru:
                    return "ru";
                case Languages.En:
                    return "en";
                default:
                    // Thrown for every language other than Ru or En. That includes the field's
                    // value before InitModule has run, unless that default happens to be Ru or En.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Does not touch currentLanguage. It only writes the setting, and the new language takes
        /// effect when the settings call HandleLanguageSettingChange. With no settings service the
        /// call does nothing. Passing NotSet stores NotSet, which triggers the system-language
        /// fallback again.
        /// </summary>
        public void SetLanguage(Languages newLanguage)
        {
            settings?.SetSetting(IntSettings.Language, (int)newLanguage);
        }

        /// <summary>
        /// Two-level lookup: the outer switch picks the key and each inner switch picks the text
        /// for En or Ru. Every inner default, and the outer default, return key.ToString(), so the
        /// result is never null. Example: Quit with Ru returns the Russian text. Quit with a
        /// language that is neither En nor Ru returns "Quit", the enum member's name.
        /// </summary>
        public string GetLocalizedString(InternalLocalizationKeys key)
        {
            switch (key)
            {
                // Each case returns directly from its inner switch, so no case falls through to
                // the next key. Adding a key means adding a case and both language strings;
                // otherwise the key's name is shown.
                case InternalLocalizationKeys.Yes:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Yes";
                        case Languages.Ru:
                            return "Да";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.No:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "No";
                        case Languages.Ru:
                            return "Нет";
                        default:
                            return key.ToString();
                    }

                // The English and Russian entries are kept as separate literals even when they
                // look alike, because each case has its own inner switch.
                case InternalLocalizationKeys.Ok:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "OK";
                        case Languages.Ru:
                            return "ОК";
                        default:
                            return key.ToString();
                    }


                case InternalLocalizationKeys.Quit:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Quit";
                        case Languages.Ru:
                            return "Выйти";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.UpdateButtonText:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Update";
                        case Languages.Ru:
                            return "Обновить";
                        default:
                            return key.ToString();
                    }

                // Short button captions such as this one are returned as plain text with no markup
                // or placeholders.
                case InternalLocalizationKeys.TryAgain:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Try again";
                        case Languages.Ru:
                            return "Попробовать снова";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.Register:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Register";
                        case Languages.Ru:
                            return "Регистрация";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.Play:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Play";
                        case Languages.Ru:
                            return "Играть";
                        default:
                            return key.ToString();
                    }

                // The enum names do not match the text: Yep returns the "Agree" wording and Nope
                // returns the "Decline" wording.
                case InternalLocalizationKeys.Yep:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Agree";
                        case Languages.Ru:
                            return "Согласиться";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.Nope:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Decline";
                        case Languages.Ru:
                            return "Отказаться";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.Main:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Main";
                        case Languages.Ru:
                            return "Основной";
                        default:
                            return key.ToString();
                    }

                // Testing0 and Testing1 return descriptive labels, while Testing2 returns the same
                // untranslated text for both languages.
                case InternalLocalizationKeys.Testing0:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Internal test";
                        case Languages.Ru:
                            return "Внутренний тестовый";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.Testing1:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "External test";
                        case Languages.Ru:
                            return "Внешний тестовый";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.Testing2:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "gameserver.example";
                        case Languages.Ru:
                            return "gameserver.example";
                        default:
                            return key.ToString();
                    }

                // Two generic error messages follow. This one recommends refreshing the page and
                // the next recommends restarting the application. Callers choose between them by
                // key.
                case InternalLocalizationKeys.UnknownError:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Error happened. Consider refreshing the page.";
                        case Languages.Ru:
                            return "Возникла ошибка. Рекомендуем обновить страницу.";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.UnknownErrorCanRestart:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Error happened. Consider restarting the application.";
                        case Languages.Ru:
                            return "Возникла ошибка. Рекомендуем перезапустить приложение.";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.UnknownErrorTitle:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Unknown error";
                        case Languages.Ru:
                            return "Неизвестная ошибка";
                        default:
                            return key.ToString();
                    }

                // %ERROR% is returned as a literal token. Callers have to substitute the actual
                // error text themselves. Both languages keep the same token, so one replacement
                // works whichever language is active.
                case InternalLocalizationKeys.UnknownErrorCodeLabel:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Unknown error: %ERROR%";
                        case Languages.Ru:
                            return "Неизвестная ошибка: %ERROR%";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.ConnectionErrorTitle:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Connection error";
                        case Languages.Ru:
                            return "Ошибка связи";
                        default:
                            return key.ToString();
                    }

                // The Russian text contains \r\n and so renders on two lines, while the English
                // text stays on one line. The layout therefore differs by language.
                case InternalLocalizationKeys.ConnectionErrorLabel:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Connection failure. Error: %ERROR%";
                        case Languages.Ru:
                            return "Проблемы со связью.\r\nОшибка: %ERROR%";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthenticationFailedLabel:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Authentication failed. Please try again.";
                        case Languages.Ru:
                            return "Аутентификация не удалась. Попробуйте ещё раз.";
                        default:
                            return key.ToString();
                    }

                // The update dialog keys below cover the title, a download failure, a mandatory
                // update, a user cancelling it, a failed update and progress. Nothing in this
                // class ties them together; the selection is made by whoever asks for them.
                case InternalLocalizationKeys.UpdateDialogTitle:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Update check failed";
                        case Languages.Ru:
                            return "Не удалось проверить наличие обновлений";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.UpdateDialogBodyFail:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Update download failed. Please check your Internet connection and try again.";
                        case Languages.Ru:
                            return "Не удалось загрузить обновления. Пожалуйста, проверьте соединение с Интернет и повторите попытку.";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.UpdateDialogBodyMandatory:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Current Application version is out of date and may misbehave. Please update the Application.";
                        case Languages.Ru:
                            return "Текущая версия приложения устарела и может работать некорректно. Пожалуйста, обновите приложение.";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.UpdateDialogBodyMandatoryUserCancel:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "You have cancelled the mandatory update process, the application will now be closed.";
                        case Languages.Ru:
                            return "Вы отменили необходимое обновление, приложение будет теперь закрыто.";
                        default:
                            return key.ToString();
                    }
                    
                case InternalLocalizationKeys.UpdateDialogBodyMandatoryNoUpdate:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Update has failed, another attempt will be made next time. The application will try to continue to work for now but may misbehave until it is updated.";
                        case Languages.Ru:
                            return "Не удалось обновить приложение, при следующем запуске будет совершена ещё одна попытка. Приложение сейчас продолжит работать, но может делать это некорректно, пока не будет обновлено.";
                        default:
                            return key.ToString();
                    }

                // Both languages embed \r\n so that "please wait" appears on its own line.
                case InternalLocalizationKeys.UpdateDialogBodyDownloading:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Downloading the Update.\r\nPlease wait...";
                        case Languages.Ru:
                            return "Идёт загрузка обновления.\r\nПожалуйста, подождите...";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthTitle:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Authorization";
                        case Languages.Ru:
                            return "Авторизация";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthTemabarTitle:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Other sign in methods";
                        case Languages.Ru:
                            return "Другие способы входа";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthHeader:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Log in";
                        case Languages.Ru:
                            return "Вход в игру";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthSocialsWarning:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Log in using Social Networks";
                        case Languages.Ru:
                            return "Войти через соцсети";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthEmailWarning:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Or enter your e-mail and password";
                        case Languages.Ru:
                            return "Или введите e-mail и пароль";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthServerSwitchLabel:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Server";
                        case Languages.Ru:
                            return "Сервер";
                        default:
                            return key.ToString();
                    }

                // The e-mail placeholder is identical in both languages, but it still goes through
                // the language switch like every other key.
                case InternalLocalizationKeys.AuthInputEmailPlaceholder:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "E-mail";
                        case Languages.Ru:
                            return "E-mail";
                        default:
                            return key.ToString();
                    }

                // AuthInputPasswordPlaceholder and PasswordPlaceholder are separate keys with
                // different text. The one shown depends on which key the calling screen asks for.
                case InternalLocalizationKeys.AuthInputPasswordPlaceholder:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Password";
                        case Languages.Ru:
                            return "Пароль";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthInputUserNamePlaceholder:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Your e-mail";
                        case Languages.Ru:
                            return "Ваш e-mail";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthInputNewPasswordPlaceholder:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Enter password";
                        case Languages.Ru:
                            return "Введите пароль";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthInputPasswordConfirmPlaceholder:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Confirm password";
                        case Languages.Ru:
                            return "Подтвердите пароль";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthRememberMe:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Remember";
                        case Languages.Ru:
                            return "Запомнить";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.AuthCharSelectTitle:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Choose your character";
                        case Languages.Ru:
                            return "Выберите персонажа";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.AuthCharChosenNameTitle:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Enter nickname";
                        case Languages.Ru:
                            return "Введите имя персонажа";
                        default:
                            return key.ToString();
                    }
                
                // The race description entries are long single-line paragraphs with no embedded
                // line breaks. Wrapping is left to the display.
                case InternalLocalizationKeys.AuthCharRaceHumanDescription:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Humans are bravery settlers of the southern lands of Elinor, which gravitate to the art of magic. They have elegant swords, enchanted armor and powerful spells in their arsenal.";
                        case Languages.Ru:
                            return "Люди - мужественные поселенцы южных земель Элинора, тяготеющие к искусству магии. В их арсенале изящные мечи, заговоренные доспехи и мощные заклинания.";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.AuthCharRaceOrkDescription:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Humans are bravery settlers of the southern lands of Elinor, which gravitate to the art of magic. They have elegant swords, enchanted armor and powerful spells in their arsenal.";
                        case Languages.Ru:
                            return "Люди - мужественные поселенцы южных земель Элинора, тяготеющие к искусству магии. В их арсенале изящные мечи, заговоренные доспехи и мощные заклинания.";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.AuthCharRaceDwarfDescription:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Dwarves are a hard nation which have settled in the mountains gorges. They are perfectly skilled with heavy steel axes and know the secrets of engineering science.";
                        case Languages.Ru:
                            return "Гномы - суровый народ, поселившийся в ущельях гор. Они безупречно владеют тяжелыми стальными топорами и знают секреты инженерной науки.";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.AuthCharRaceElfDescription:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Dwarves are a hard nation which have settled in the mountains gorges. They are perfectly skilled with heavy steel axes and know the secrets of engineering science.";
                        case Languages.Ru:
                            return "Гномы - суровый народ, поселившийся в ущельях гор. Они безупречно владеют тяжелыми стальными топорами и знают секреты инженерной науки.";
                        default:
                            return key.ToString();
                    }
                
                // Returns rich-text markup: <link="…"> wraps each clickable span and <u>
                // underlines it. The text only works in a component that renders rich text and
                // handles link clicks. Inner quotes are escaped with backslashes because the
                // markup sits inside a C# string literal.
                case InternalLocalizationKeys.AuthCharAgreement:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "By pressing the \"Play\" button, you confirm that you have read and agree with the <link=\"https://info.gameserver.example/library/rules/agreement/\"><u>terms of use</u></link> and the <link=\"https://info.gameserver.example/library/rules/politik/\"><u>privacy policy</u></link>.";
                        case Languages.Ru:
                            return "Нажав кнопку \"Играть\", вы подтверждаете, что прочли и согласны с условиями <link=\"https://info.gameserver.example/library/rules/agreement/\"><u>пользовательского соглашения</u></link> и <link=\"https://info.gameserver.example/library/rules/politik/\"><u>политики конфиденциальности</u></link>.";
                        default:
                            return key.ToString();
                    }
                
                // Returns only the prefix wording. Nothing in this method appends a version number
                // to it.
                case InternalLocalizationKeys.AuthVersionPrefix:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Alpha version";
                        case Languages.Ru:
                            return "Альфа-версия";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthLoginButton:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Log in";
                        case Languages.Ru:
                            return "Войти";
                        default:
                            return key.ToString();
                    }

                // This key and the next share the same recovery instructions and differ only in
                // the opening sentence. The first reports an initialisation failure and the second
                // a sign-in failure.
                case InternalLocalizationKeys.AuthSteamError:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Steam initialization failed. Please quit the game, restart Steam and log in to it. Start the game again after that.";
                        case Languages.Ru:
                            return "Инициализация Steam не удалась. Пожалуйста, выключите игру, перезапустите Steam и войдите в него. После этого запустите игру снова.";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.AuthSteamNotLoggedError:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Steam authentication failed. Please quit the game, restart Steam and log in to it. Start the game again after that.";
                        case Languages.Ru:
                            return "Аутентификация в Steam не удалась. Пожалуйста, выключите игру, перезапустите Steam и войдите в него. После этого запустите игру снова.";
                        default:
                            return key.ToString();
                    }

                // The key name and the returned "Read more" text do not match. The key is looked
                // up by name like any other.
                case InternalLocalizationKeys.InputLanguageOverrideWarning:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Read more...";
                        case Languages.Ru:
                            return "Читать далее...";
                        default:
                            return key.ToString();
                    }

                case InternalLocalizationKeys.MaintenanceStatusDetails:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "The game is under maintenance. We apologize for the temporary inconvenience!";
                        case Languages.Ru:
                            return "Уважаемые игроки! Игра находится на техническом обслуживании. Приносим извинения за временные неудобства!";
                        default:
                            return key.ToString();
                    }

                // %TIME% is a literal token that callers replace with the expected time. The
                // surrounding dash is a typographic character, not a plain hyphen.
                case InternalLocalizationKeys.MaintenanceStatusEta:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Estimated opening time — %TIME%";
                        case Languages.Ru:
                            return "Ориентировочное время открытия — %TIME%";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.MainMenuCopyright:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Copyright (c) Stellarwood - free online game";
                        case Languages.Ru:
                            return "Copyright (c) Stellarwood - бесплатная онлайн игра";
                        default:
                            return key.ToString();
                    }
                
                // The main-menu labels from here on are plain captions without links or markup.
                // Any link targets they lead to are not held here.
                case InternalLocalizationKeys.MainMenuLostPassword:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Forgot password?";
                        case Languages.Ru:
                            return "Забыли пароль?";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.MainMenuAboutGame:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "About the game";
                        case Languages.Ru:
                            return "Об игре";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.MainMenuLibrary:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Library";
                        case Languages.Ru:
                            return "Библиотека";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.MainMenuForum:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Forum";
                        case Languages.Ru:
                            return "Форум";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.MainMenuGettingStarted:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "First Steps";
                        case Languages.Ru:
                            return "Первые шаги";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.MainMenuBilling:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Add funds to account";
                        case Languages.Ru:
                            return "Пополнить счет";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.MainMenuSupport:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Support";
                        case Languages.Ru:
                            return "Поддержка";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.MainMenuPrivacy:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Privacy Policy";
                        case Languages.Ru:
                            return "Политика конфиденциальности";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.MainMenuAgreement:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "User Agreement";
                        case Languages.Ru:
                            return "Пользовательское соглашение";
                        default:
                            return key.ToString();
                    }
                
                // Like every other key, a language other than En or Ru returns the enum name
                // "CyclaeRestingHelp" as the text.
                case InternalLocalizationKeys.CyclaeRestingHelp:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Help for beginners";
                        case Languages.Ru:
                            return "Помощь новичку";
                        default:
                            return key.ToString();
                    }
                // The minimum of 6 appears only in this text. Nothing in this class enforces a
                // password length.
                case InternalLocalizationKeys.PasswordPlaceholder:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Password (minimum 6 characters)";
                        case Languages.Ru:
                            return "Пароль (минимум 6 символов)";
                        default:
                            return key.ToString();
                    }
                
                // Despite its name, this key returns a mismatch warning rather than a prompt.
                case InternalLocalizationKeys.PasswordConfirmPlaceholder:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Passwords don't match!";
                        case Languages.Ru:
                            return "Пароли не совпадают!";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.AuthBackButton:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Back";
                        case Languages.Ru:
                            return "Назад";
                        default:
                            return key.ToString();
                    }
                
                // This key and the next are text for the external sign-in state. The first is the
                // instruction and the second is the cancel button caption.
                case InternalLocalizationKeys.ExternalAuthLabel:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Please finish the sign-in process in the opened up browser.";
                        case Languages.Ru:
                            return "Пожалуйста, завершите авторизацию в открывшемся браузере.";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.ExternalAuthButton:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Cancel the sign-in process";
                        case Languages.Ru:
                            return "Отменить авторизацию";
                        default:
                            return key.ToString();
                    }
                
                case InternalLocalizationKeys.AuthTitleBar:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Entry";
                        case Languages.Ru:
                            return "Вход";
                        default:
                            return key.ToString();
                    }
                
                // This is the last key with translations. Any enum member not listed above reaches
                // the outer default.
                case InternalLocalizationKeys.CantReachMainServerText:
                    switch (currentLanguage)
                    {
                        case Languages.En:
                            return "Couldn't connect to main server. Please check your Internet connection and relaunch the Game.";
                        case Languages.Ru:
                            return "Не удалось подключиться к главному серверу. Пожалуйста, проверьте соединение с Интернет и перезапустите игру.";
                        default:
                            return key.ToString();
                    }

                // Keys without a case are shown by their enum name. A newly added key member
                // therefore displays as its identifier until a case is written for it.
                default:
                    return key.ToString();
            }
        }

        /// <summary>
        /// Parses key as the name of a member of InternalLocalizationKeys, case-sensitively, and on
        /// success delegates to the enum overload. Example: "Play" returns the localized Play text,
        /// while "play" or "Foo" fail to parse and are returned unchanged. Enum.TryParse also
        /// accepts numeric strings. "3" becomes the key with value 3 even if no member has that
        /// value; an undefined value reaches the outer default and comes back as "3".
        /// </summary>
        public string GetLocalizedString(string key)
        {
            return Enum.TryParse<InternalLocalizationKeys>(key, out var localizationKey)
                ? GetLocalizedString(localizationKey)
                : key;
        }
    }
}
