/*
 * Drives a single promotional icon. SetModel sets the background, icon position, hint text, level
 * label and click behaviour, starts loading the remote image, and starts a countdown from
 * item.Time. Update lowers the countdown in whole seconds and raises Expired once it reaches zero.
 * Expired passes the item and this icon's RectTransform so the owning row can remove it. Items
 * with Time of zero or less show the timeless background and no time text, and never count down.
 * NeedToRefresh fires when the newbie pack window opened from the icon calls back.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.AssetManagement;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Gamedata.Data;
using Prividex.Code.Common.Gamedata.GameData;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Networking;
using Prividex.Code.Common.Interfaces.OpenUrlWorkaround;
using Prividex.Code.Common.Interfaces.PersistentStorage;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.Hints;
using Prividex.Code.Common.Interfaces.UI.Messages;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.Utils.BrowserInteractions;
using Prividex.Code.Common.Xml;
using Prividex.Code.GeneratedXmlModels.BgProps;
using System;
using SolroNex;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.PromotionalIcons
{
    public class PromotionIconCompound : ConvergedMonoBehaviour
    {
        [SerializeField]
        private Image _timeBg;
        [SerializeField]
        private Image _timelessBg;
        [SerializeField]
        private Image _iconImage;
        [SerializeField]
        private float _imageTimeY;
        [SerializeField]
        private float _imageTimelessY;
        [SerializeField]
        private Vector2 _imageStandardSize;
        [SerializeField]
        private Vector2 _imagOnTopSize;
        [SerializeField]
        private TextMeshProUGUI _timeText;
        [SerializeField]
        private TextMeshProUGUI _levelText;
        [SerializeField]
        private Button _button;

        [SerializeField]
        private BoolReactiveStatefulValue _isEditor;

        /// <summary>
        /// Holds the fraction of a second carried between frames by Update.
        /// </summary>
        private float _counter;

        /// <summary>
        /// Seconds remaining; Update only counts down while this is positive.
        /// </summary>
        private int _timeLeft;

        private Item _model;

        public event Action<Item, RectTransform> Expired;
        public event Action NeedToRefresh;


        internal void SetModel(Item item)
        {
            Run();
            _model = item;
            // Any Time of zero or less marks the item as timeless.
            bool newbiepack = item.Time <= 0;
            _timeBg.enabled = !newbiepack;
            _timelessBg.enabled = newbiepack;
            showTimeLeft(item.Time);
            _timeLeft = item.Time;
            // The newbiepack type always uses the timed Y, even when timeless. Other types use the
            // timeless Y only when Time is zero or less.
            _iconImage.Rect().SetYOffset(item.TypeWindow == "newbiepack" ? _imageTimeY : newbiepack ? _imageTimelessY : _imageTimeY);

            _iconImage.GetComponent<ISimpleHintInvoker>().GetModel().Text = item.Description;

            // With a null Url, no handler is attached here and any listeners already on _button
            // are left in place.
            if (item.Url != null)
            {
                if (item.Url.Target == null)
                {
                    // Clearing the listeners before adding one keeps a reused icon from also
                    // running the handler of an earlier item.
                    _button.onClick.RemoveAllListeners();
                    _button.onClick.AddListener(() =>
                    {
                        // When the editor flag is true, a click does nothing.
                        if (_isEditor.Value)
                        {
                            return;
                        }
                        IMainHostNameProvider host = Convergence.Ask<IMainHostNameProvider>();
                        XmlDataProvider xmlDataProvider = Convergence.Ask<XmlDataProvider>();
                        // The request is the main host URL followed directly by Url.Text. A
                        // successful reply is only passed to NoXmlError.
                        string query = host.GetMainHostUrl() + item.Url.Text;
                        xmlDataProvider.FetchAsync(query, delegate (System.Xml.Linq.XDocument xml)
                        {
                            // `!this` uses Unity's destroyed-object check, so a reply that arrives
                            // after the icon is destroyed or hidden is ignored.
                            if (!this || !gameObject || !gameObject.activeSelf)
                            {
                                return;
                            }
                            xml.NoXmlError(true);
                        }, delegate (string errorMessage)
                        {
                            if (!gameObject.activeSelf)
                            {
                                return;
                            }
                            // On failure the error text is shown through the message display, as
                            // long as the icon's object is active.
                            IMessageDisplay display = Convergence.Ask<IMessageDisplay>();
                            display.ShowMessage(errorMessage);
                        }, false);
                    });
                }
                else
                {
                    // With a Target set, the icon image's IOpenUrlButtonWorkaround handles the
                    // link instead of _button.
                    _iconImage.GetComponent<IOpenUrlButtonWorkaround>().SetUrl(item.Url.Text, item.Url.Target);
                }
            }
            
            if (item.TypeWindow == "newbiepack")
            {
                Button iconImageButton = _iconImage.GetComponent<Button>();
                iconImageButton.onClick.RemoveAllListeners();
                // Clicking the image opens the newbie pack window with this item. The window is
                // given a callback that raises NeedToRefresh.
                iconImageButton.onClick.AddListener(() =>
                    Convergence.Ask<IUiManager>().OpenArbitraryUi(Uis.NewbiePackWindow).GetComponent<NewbiePackWindowCompound>().SetModel(item, () => { NeedToRefresh?.Invoke(); }));

            }

            // A level of 0 leaves the label empty.
            _levelText.text = item.Level == 0? String.Empty : item.Level.ToString();

            ITextureProvider textureProvider = Convergence.Ask<ITextureProvider>();
            textureProvider.GetRemoteTextureAsync(item.Imgurl, delegate (Texture2D texture)
            {
                // The texture may arrive after this icon has been destroyed, so the callback stops
                // in that case.
                if (!this || !gameObject || _iconImage == null)
                {
                    return;
                }
                Sprite sprite = texture.ToSprite();
                _iconImage.sprite = sprite;
                // The image is sized to the texture's pixel size and made opaque again.
                _iconImage.Rect().sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
                _iconImage.color = Color.white;
            }, false);
            // Until a sprite exists the image is made transparent. If the callback has already set
            // a sprite by this point, the colour stays as the callback set it.
            if (_iconImage.sprite == null)
            {
                _iconImage.color = Color.clear;
            }
        }

        private void Update()
        {
            // Counting stops at zero, so Expired is raised once per countdown.
            if (_timeLeft <= 0)
            {
                return;
            }
            _counter += Time.deltaTime;
            if (_counter >= 1f)
            {
                // Only whole seconds are subtracted and the fraction is kept. For example,
                // _counter 1.3 takes 1 from _timeLeft and leaves 0.3; a 2.5 s frame takes 2.
                _timeLeft -= Mathf.FloorToInt(_counter);
                _counter %= 1f;
                // Clamping keeps a negative remainder from reaching the display; 0 clears the
                // text.
                showTimeLeft(Mathf.Clamp(_timeLeft, 0, int.MaxValue));
                //  EXPIRE
                if (_timeLeft <= 0)
                {
                    Expired?.Invoke(_model, this.Rect());
                }
            }
        }

        private void showTimeLeft(int time)
        {
            if (time <= 0)
            {
                _timeText.text = string.Empty;
                return;
            }
            // For example, 93784 s splits into 1 day, 2 h, 3 min and 4 s, and 3725 s into 1 h, 2
            // min and 5 s.
            int seconds = time % 60;
            int minutes = (time / 60) % 60;
            int hours = (time / 60 / 60) % 24;
            int days = (time / 60 / 60 / 24);

            IRawLocalizationDataProvider localization = Convergence.Ask<IRawLocalizationDataProvider>();
            // Only the largest units are shown: days alone, hours with minutes, or minutes with
            // seconds. Each number is followed directly by its localized unit string.
            if (days > 0)
            {
                _timeText.text = string.Format("{0}{1}", days, localization.GetLocalizedString("common.days"));
            }
            else if (hours > 0)
            {
                _timeText.text = string.Format("{0}{1} {2}{3}", hours, localization.GetLocalizedString("common.hours"), minutes, localization.GetLocalizedString("common.minutes"));
            }
            else
            {
                _timeText.text = string.Format("{0}{1} {2}{3}", minutes, localization.GetLocalizedString("common.minutes"), seconds, localization.GetLocalizedString("common.seconds"));
            }
        }
    }
}
