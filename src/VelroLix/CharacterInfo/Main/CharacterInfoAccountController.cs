/*
 * Fills the account block with the account name, a buy-account button that is hidden for read-only
 * profiles, an optional icon fetched from the main host, and a countdown of the time left.
 * SetModel loads the remaining seconds and resets the sub-second counter. Update then subtracts
 * the whole seconds that have elapsed and redraws the text through updateAccountExpirationDate,
 * until the count reaches zero or below.
 */
using System.Text;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.CharacterInfo.Main
{
    class CharacterInfoAccountController : ConvergedMonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private TextMeshProUGUI _timeText;
        [SerializeField] private GameObject _buyAccountGo;

        /// <summary>
        /// Remaining account time in seconds, seeded from AccountExpire and lowered by Update.
        /// </summary>
        private int _accountSecondsLeft;
        /// <summary>
        /// Fraction of a second carried between frames so that no elapsed time is lost.
        /// </summary>
        private float _secondsCounter;
        
        internal void SetModel(UserInfo userInfo)
        {
            Run();
            // The icon stays hidden until a new texture arrives, so an account without an icon
            // shows none from a previous model.
            _image.enabled = false;
            _buyAccountGo.SetActive(!userInfo.ReadOnly);

            _descriptionText.text = userInfo.Account;
            
            _accountSecondsLeft = userInfo.AccountExpire;
            _secondsCounter = 0;
            updateAccountExpirationDate();

            if (!string.IsNullOrEmpty(userInfo.AccountIcon))
            {
                var textureProvider = Convergence.Ask<ITextureProvider>();
                var gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();
                var hostNameProvider = Convergence.Ask<IMainHostNameProvider>();
                var path = hostNameProvider.GetMainHostUrl() + userInfo.AccountIcon;

                textureProvider.GetRemoteTextureAsync(path,
                    texture =>
                    {
                        // Unity's overloaded null comparison is true once the component or its
                        // object is destroyed, so a texture that arrives late is ignored.
                        if (this == null || gameObject == null) return;
                        // The sprite covers the whole texture, with its pivot at the centre and
                        // one pixel per unit.
                        var sprite = Sprite.Create(texture,
                            new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), Vector2.one * 0.5f,
                            1f);

                        _image.sprite = sprite;
                        _image.enabled = true;
                    }, false);
            }
        }

        private void updateAccountExpirationDate()
        {
            // Splits the seconds using 30-day months, so 100000 seconds gives 0 months, 1 day, 3
            // hours and 46 minutes. Only non-zero units are written, each followed by a space, so
            // with less than a minute left the text is empty.
            var seconds = _accountSecondsLeft % 60;
            var minutes = (_accountSecondsLeft / 60) % 60;
            var hours = (_accountSecondsLeft / 60 / 60) % 24;
            var days = (_accountSecondsLeft / 60 / 60 / 24) % 30;
            var months = _accountSecondsLeft / 60 / 60 / 24 / 30;
            
            var sb = new StringBuilder();
            if(months > 0) sb.Append($"{months} {Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("formManager.month_short")} ");
            if(days > 0) sb.Append($"{days} {Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("formManager.days_short")} ");
            if(hours > 0) sb.Append($"{hours} {Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("formManager.hour_short")} ");
            if(minutes > 0) sb.Append($"{minutes} {Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("formManager.minutes_short")} ");
            _timeText.text = sb.ToString();
        }

        private void Update()
        {
            // Counting stops once time runs out, and the last text stays in place.
            if (_accountSecondsLeft <= 0) return;
            _secondsCounter += Time.deltaTime;
            // Only whole seconds are taken: frames of 0.6 and 0.6 sum to 1.2, so one second is
            // subtracted and 0.2 is kept for the next frame.
            int flooredSeconds = Mathf.FloorToInt(_secondsCounter);
            _secondsCounter -= flooredSeconds;
            if (flooredSeconds > 0)
            {
                _accountSecondsLeft -= flooredSeconds;
                updateAccountExpirationDate();
            }
        }
    }
}
