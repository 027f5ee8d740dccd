/*
 * Runs a window for buying a medal, either permanently or for one of several time limits, paid in
 * crystals or, when the medal has ArtData, in coins. SetModel fills the window from a Medal,
 * builds one toggle row per TimeLimit with separators between them, sizes the window and loads
 * icons. The hours callback and the payment toggles keep the selection and the shown prices
 * current. The buy button sends a request built from that selection, and onAnswerCame turns the
 * reply into a MedalPurchaseInfo raised through OnMedalPurchaseInfo. Hide undoes rows, listeners
 * and layout changes so SetModel can run again, while the static row index and payment option
 * carry over to the next opening.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.Rewards.BuyMedalWindow
{
    public class BuyMedalWindowCompound : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Vertical gap placed both above and below each separator between hours rows, so with 6
        /// each separator takes 12 plus its own height.
        /// </summary>
        [SerializeField] private float _magringBetweenHoursToggleAndSeparator = 6;
        /// <summary>
        /// Window height for a permanent medal; for a timed medal the height of the laid-out hours
        /// list is added to it.
        /// </summary>
        [SerializeField] private float _shrinkedWindowHeight = 335;
        /// <summary>
        /// Amount taken from the buy area while the medal has no ArtData, and given back in Hide.
        /// </summary>
        [SerializeField] private float _artCostGroupHeight = 34;
        [SerializeField] private GameObject _view;
        [SerializeField] private RectTransform _windowTransform;
        [SerializeField] private GameObject _timeSelectionGo;
        [SerializeField] private TextMeshProUGUI _buyText;
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private Image _medalIcon;
        [SerializeField] private RectTransform _hoursParent;
        [SerializeField] private GameObject _hoursTogglePrefab;
        [SerializeField] private GameObject _separatorPrefab;
        [SerializeField] private Toggle _crystalsBuyToggle;
        [SerializeField] private Toggle _coinsBuyToggle;
        [SerializeField] private TextMeshProUGUI _crystalsPriceText;
        [SerializeField] private TextMeshProUGUI _coinsPriceText;
        [SerializeField] private Image _coinsPriceArtImage;
        [SerializeField] private TextMeshProUGUI _coinsPriceArtNameText;
        [SerializeField] private Button _buyButton;
        [SerializeField] private RectTransform _buyButtonRectTransform;
        [SerializeField] private TextMeshProUGUI _buyButtonText;
        [SerializeField] private Button _closeButton;
        [SerializeField] private GameObject _artDataCostGroup;
        [SerializeField] private GameObject _artDataCostSeparator;
        [SerializeField] private RectTransform _buyAreaTransform;
        [SerializeField] private ConvergenceConnectorValue _convergence;

        /// <summary>
        /// Raised with false on close, with IsError set when the reply reports an error, and with
        /// prices and balances on success; the reply path does not call Hide.
        /// </summary>
        public event Action<MedalPurchaseInfo> OnMedalPurchaseInfo;

        private Medal _model;
        private TimeLimit _selectedTimeLimit;
        /// <summary>
        /// Rows of the current opening. Hide destroys their objects, and SetModel empties the list
        /// before building new rows.
        /// </summary>
        private List<BuyMedalHoursToggleCompound> _hoursControllers = new List<BuyMedalHoursToggleCompound>();
        private List<GameObject> _separators = new List<GameObject>();
        /// <summary>
        /// Captured on the first opening only, so later openings divide the original scale rather
        /// than one already adjusted.
        /// </summary>
        private Vector3? _closeButtonBaseScale;
        /// <summary>
        /// Static, so the chosen hours row is remembered across openings. It is indexed into the
        /// new row list on the next opening; an index past that list falls back to the first row.
        /// </summary>
        private static int DefaultToggle = 0;
        /// <summary>
        /// Static like DefaultToggle, so the chosen payment option is restored on the next opening.
        /// </summary>
        private static PaymentOption _selectedPaymentOption = PaymentOption.Crystals;
        private IRawLocalizationDataProvider localizations;

        /// <summary>
        /// Does nothing for a medal that cannot be bought or while the window is shown, so a second
        /// call needs Hide first.
        /// </summary>
        public void SetModel(Medal medal, IReadOnlyList<TimeLimit> timeLimits)
        {
            if (!medal.CanBeBought)
                return;

            if (_view.activeSelf)
                return;

            _view.SetActive(true);

            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            _buyText.text = medal.IsAchieve ?
                localizations.GetLocalizedString("medals.buy_achievement") :
                localizations.GetLocalizedString("medals.buy_medal");
            _titleText.text = medal.Title;
            _model = medal;

            // Hide removes these with RemoveAllListeners; each opening adds them again.
            _buyButton.onClick.AddListener(onBuyClick);
            _closeButton.onClick.AddListener(() =>
            {
                OnMedalPurchaseInfo?.Invoke(new MedalPurchaseInfo(false));
                Hide();
            });

            _hoursControllers.Clear();

            // separators/hours settings
            var startingPointY = _hoursTogglePrefab.GetComponent<RectTransform>().offsetMax.y;
            var xAnchoredPosition = _hoursTogglePrefab.GetComponent<RectTransform>().anchoredPosition.x;
            // Holds the hours toggle prefab's height, and separatorWidth its width; every row is
            // sized to these.
            var separatorHeight = _hoursTogglePrefab.GetComponent<RectTransform>().sizeDelta.y;
            var separatorWidth = _hoursTogglePrefab.GetComponent<RectTransform>().sizeDelta.x;

            // The separator prefab supplies its height and horizontal offsets; the vertical
            // position is computed per separator.
            var separatorHeightRef = _separatorPrefab.GetComponent<RectTransform>().sizeDelta.y;
            var separatorRigthOffsetMax = _separatorPrefab.GetComponent<RectTransform>().offsetMax.x;
            var separatorLeftOffsetMin = _separatorPrefab.GetComponent<RectTransform>().offsetMin.x;
            // separators/hours settings

            for (int i = 0; i < timeLimits.Count; i++)
            {
                // From the second row on, y drops by the margin, a separator is placed there, then
                // y drops by its height and the margin again. E.g. start 0, row height 30,
                // separator 2, margin 6: row 0 at 0, y -30; separator at -36, row 1 at -44, y -74.
                if (i > 0)
                {
                    startingPointY -= _magringBetweenHoursToggleAndSeparator;

                    var separator = _separatorPrefab.InstantiateUnder<RectTransform>(_hoursParent);
                    // Both offsets get the same y before the height is reapplied from the prefab,
                    // which keeps the prefab's left and right insets.
                    separator.offsetMax = new Vector2(separatorRigthOffsetMax, startingPointY);
                    separator.offsetMin = new Vector2(separatorLeftOffsetMin, startingPointY);

                    separator.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, separatorHeightRef);
                    _separators.Add(separator.gameObject);

                    startingPointY -= separatorHeightRef;
                    startingPointY -= _magringBetweenHoursToggleAndSeparator;
                }

                var hoursTouggleRectTransform = _hoursTogglePrefab.InstantiateUnder<RectTransform>(_hoursParent);
                // Each row sits at the running y, then y drops by the row height, so rows stack
                // downward from the prefab's own top offset.
                hoursTouggleRectTransform.anchoredPosition = new Vector2(xAnchoredPosition, startingPointY);
                hoursTouggleRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, separatorHeight);
                hoursTouggleRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, separatorWidth);

                var ctrlr = hoursTouggleRectTransform.GetComponentInChildren<BuyMedalHoursToggleCompound>();
                // Reads _hoursControllers when it runs, so it sees every row of this opening.
                // Turning a row off does nothing; turning one on switches the others off and
                // records its index for the next opening.
                ctrlr.Initialize(timeLimits[i], (innerCtrlr, timeLimit, isActivated) =>
                {
                    if (!isActivated)
                        return;

                    for (int j = 0; j < _hoursControllers.Count; j++)
                    {
                        if (_hoursControllers[j] != innerCtrlr)
                            _hoursControllers[j].SetToggleTo(false);
                        else DefaultToggle = j;
                    }

                    _selectedTimeLimit = timeLimit;

                    setPricesMethod();
                });

                var hoursToggle = hoursTouggleRectTransform.GetComponentInChildren<Toggle>();
                _hoursControllers.Add(ctrlr);
                startingPointY -= separatorHeight;
            }

            // Adds 5 units of bottom padding, e.g. -74 becomes -79.
            startingPointY -= 5f;

            // y is negative after layout, so its negation is the list height, e.g. 79.
            _hoursParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -startingPointY);
            _timeSelectionGo.SetActive(!medal.IsPermanent);

            // Permanent medals hide the hours list and keep the base height; timed ones add the
            // list height, e.g. 335 + 79 = 414.
            var shrinkedWindowHeight = medal.IsPermanent ? _shrinkedWindowHeight : _shrinkedWindowHeight - startingPointY;

            if (medal.ArtData == null)
            {
                // Hide adds the same amount back only when the medal still has no ArtData, so
                // these two must stay paired.
                _buyAreaTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _buyAreaTransform.sizeDelta.y - _artCostGroupHeight);
            }

            _windowTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, shrinkedWindowHeight);

            //кнопка закрытия
            var closeButtonRectTransfrom = _closeButton.gameObject.GetComponent<RectTransform>();
            if (_closeButtonBaseScale == null)
                _closeButtonBaseScale = closeButtonRectTransfrom.localScale;
            // Dividing by the window's x scale cancels that scale for the button; e.g. a window
            // scale of 2 gives half the base scale.
            var localClosedButtonScale = _closeButtonBaseScale.Value / _windowTransform.localScale.x;
            closeButtonRectTransfrom.localScale = localClosedButtonScale;

            // Throws if timeLimits is empty; an out-of-range DefaultToggle falls back to the first row. Turning the row on
            // fires its callback, which sets _selectedTimeLimit before the prices are read.
            if (DefaultToggle >= _hoursControllers.Count)
                DefaultToggle = 0;
            _hoursControllers[DefaultToggle].SetToggleTo(true);
            setPricesMethod();

            // The toggles are set before their listeners are attached, so these assignments do not
            // reach switchSelectedButton.
            _crystalsBuyToggle.isOn = _selectedPaymentOption == PaymentOption.Crystals;
            _coinsBuyToggle.isOn = _selectedPaymentOption == PaymentOption.Coins;
            _crystalsBuyToggle.onValueChanged.AddListener(value => switchSelectedButton(value, PaymentOption.Crystals));
            _coinsBuyToggle.onValueChanged.AddListener(value => switchSelectedButton(value, PaymentOption.Coins));

            // The icon stays transparent until onIconLoad applies a sprite.
            _medalIcon.color = Color.clear;
            if (medal.Icon != null)
                onIconLoad(medal.Icon);
            else
            {
                // Subscribes even when an earlier opening already started the download; onIconLoad
                // and Hide both remove this subscription.
                medal.OnIconLoad += onIconLoad;
                // IconUnderway on the medal means a download is started only when none is already
                // running for this medal.
                if (!medal.IconUnderway)
                {
                    medal.IconUnderway = true;
                    var fileProvider = Convergence.Ask<ITextureProvider>();
                    var hostProvider = Convergence.Ask<IMainHostNameProvider>();

                    fileProvider.GetRemoteTextureAsync(hostProvider.GetMainHostUrl() + medal.IconsPath + medal.IconUrl, texture =>
                    {
                        // If the window was hidden before the texture arrived, the texture is
                        // dropped and the medal is left unchanged.
                        if (_model == null)
                            return;

                        medal.IconUnderway = false;
                        // Caching the sprite on the medal lets later openings take the medal.Icon
                        // branch directly.
                        medal.Icon = Sprite.Create(texture, new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), Vector2.one * 0.5f, 1f);
                    });
                }
            }

            _buyButtonText.text = medal.IsPermanent
                ? localizations.GetLocalizedString("formManager.buy")
                : localizations.GetLocalizedString("shop.label_buy");
        }

        /// <summary>
        /// Takes off the discount percent, scales by the time limit, divides by 3 and rounds up;
        /// e.g. Price 10, Discount 25, Limit 1 gives 0.75 * 10 * 1 / 3 = 2.5, shown as 3. Needs
        /// _selectedTimeLimit set.
        /// </summary>
        private float GetCrystalsTemporaryPrice() =>
            Mathf.CeilToInt((100 - _selectedTimeLimit.Discount) * 0.01f * _model.Price * _selectedTimeLimit.Limit / 3);

        /// <summary>
        /// Same formula on ArtData.Price; every caller checks ArtData for null first.
        /// </summary>
        private int GetCoinsTemoraryPrice() =>
            Mathf.CeilToInt((100 - _selectedTimeLimit.Discount) * 0.01f * _model.ArtData.Price * _selectedTimeLimit.Limit / 3);

        /// <summary>
        /// Applies the sprite, makes the icon opaque and drops its own subscription. Once the Image
        /// is destroyed, _medalIcon compares equal to null and the update is skipped.
        /// </summary>
        private void onIconLoad(Sprite sprite)
        {
            if (_model != null)
                _model.OnIconLoad -= onIconLoad;

            if (_medalIcon != null)
            {
                _medalIcon.sprite = sprite;
                _medalIcon.color = Color.white;
            }
        }

        /// <summary>
        /// The doubled braces wrap each value in literal braces; e.g. Id 42, Limit 24, coins gives
        /// host + BuyPath + {42}&amp;award_time={24}&amp;art_buy={1}. award_time is left out for
        /// permanent medals and art_buy for crystals.
        /// </summary>
        private void onBuyClick()
        {
            var hostProvider = Convergence.Ask<IMainHostNameProvider>();
            var xmlEngine = Convergence.Ask<XmlDataProvider>();
            string url = $"{hostProvider.GetMainHostUrl() + _model.BuyPath}{{{_model.Id}}}{(!_model.IsPermanent ? $"&award_time={{{_selectedTimeLimit.Limit}}}" : string.Empty)}{(_selectedPaymentOption == PaymentOption.Coins ? "&art_buy={1}" : string.Empty)}";

            // Replies go to onAnswerCame and request failures to onError.
            xmlEngine.FetchAsync(url, onAnswerCame, onError);
        }

        private void onAnswerCame(XDocument answerXDoc)
        {
            var root = answerXDoc.Deserialize<XmlModels.Rewards.BuyMedalWindow.BuyMedalAnswer.Root>();
            var answer = new BuyScriptAnswer(root);

            // Errors are reported even after Hide; a success in that case is dropped by the _model
            // check below.
            if (answer.IsError)
                OnMedalPurchaseInfo?.Invoke(new MedalPurchaseInfo(false, answer.ErrorMessage));
            else
            {
                if (_model == null)
                    return;

                // Prices are computed from the selection at reply time, not at click time.
                float crystalsPrice = _model.IsPermanent
                    ? _model.PriceWithDiscount
                    : GetCrystalsTemporaryPrice();

                // The coins price is 0 when the medal has no ArtData.
                int coinsPrice = _model.ArtData == null
                    ? 0
                    : _model.IsPermanent ? _model.ArtData.PriceWithDiscount : GetCoinsTemoraryPrice();

                OnMedalPurchaseInfo?.Invoke(new MedalPurchaseInfo(
                    true,
                    _selectedPaymentOption,
                    answer.Money,
                    answer.Money - ((int)_selectedPaymentOption == 0 ? crystalsPrice : coinsPrice),
                    crystalsPrice,
                    coinsPrice,
                    _model.IsPermanent,
                    _selectedTimeLimit));
            }
        }

        private void onError(string errorMessage)
        {
            // Failures that arrive after Hide are not shown.
            if (!_view.activeSelf)
                return;

            var messageDisplay = Convergence.Ask<IMessageDisplay>();
            messageDisplay.ShowMessage(errorMessage);
        }

        /// <summary>
        /// Undoes SetModel: destroys rows and separators, removes the listeners, resets toggles and
        /// layout, then deactivates the view. Does nothing while the view is inactive.
        /// </summary>
        public void Hide()
        {
            if (!_view.activeSelf)
                return;

            _selectedTimeLimit = null;

            for (int i = 0; i < _hoursControllers.Count; i++)
                Destroy(_hoursControllers[i].gameObject);

            for (int i = 0; i < _separators.Count; i++)
                Destroy(_separators[i]);
            _separators.Clear();

            // Listeners are removed first, so resetting the toggles below leaves
            // _selectedPaymentOption unchanged.
            _crystalsBuyToggle.onValueChanged.RemoveAllListeners();
            _coinsBuyToggle.onValueChanged.RemoveAllListeners();
            _crystalsBuyToggle.isOn = true;
            _coinsBuyToggle.isOn = false;

            _buyButton.onClick.RemoveAllListeners();
            _closeButton.onClick.RemoveAllListeners();

            // This and the buy area restore both read _model, so they must run before it is
            // cleared.
            if (_model != null)
                _model.OnIconLoad -= onIconLoad;

            if (_model != null && _model.ArtData == null)
                _buyAreaTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _buyAreaTransform.sizeDelta.y + _artCostGroupHeight);

            _model = null;

            _view.SetActive(false);
            _timeSelectionGo.SetActive(false);
        }

        /// <summary>
        /// Needs _model set, plus _selectedTimeLimit for a timed medal; runs on each opening and on
        /// each hours row change.
        /// </summary>
        void setPricesMethod()
        {
            if (_model.IsPermanent)
            {
                _crystalsPriceText.text = _model.PriceWithDiscount.ToString();
                _coinsPriceText.text = (_model.ArtData == null ? 0 : _model.ArtData.PriceWithDiscount).ToString();
            }
            else
            {
                _crystalsPriceText.text = GetCrystalsTemporaryPrice().ToString();
                _coinsPriceText.text = (_model.ArtData == null ? 0 : GetCoinsTemoraryPrice()).ToString();
            }

            // The art cost group and its separator are shown only when ArtData exists.
            _artDataCostGroup.SetActive(_model.ArtData != null);
            _artDataCostSeparator.SetActive(_model.ArtData != null);

            if (_model.ArtData != null)
            {
                _coinsPriceArtNameText.text = _model.ArtData.Text;

                // A cached icon is applied at once; if no download is running, one is started; if
                // one is running, the icon arrives through OnIconLoaded.
                if (_model.ArtData.Icon != null)
                    setCoinsPriceArtIcon(_model.ArtData.Icon);
                else if (!_model.ArtData.IconUnderway)
                {
                    // Captured so the callback writes to the ArtData that started the download,
                    // even if _model changes before then.
                    var artData = _model.ArtData;
                    _model.ArtData.IconUnderway = true;

                    var fileProvider = Convergence.Ask<ITextureProvider>();
                    var gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();

                    fileProvider.GetRemoteTextureAsync($"{gameModel.FilesLink}/{_model.ArtData.IcontUrl}", texture =>
                    {
                        // A texture that arrives after Hide is dropped without being cached.
                        if (_model == null)
                            return;

                        var sprite = Sprite.Create(texture, new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), Vector2.one * 0.5f, 1f, 0u);
                        artData.IconUnderway = false;
                        artData.Icon = sprite;
                        setCoinsPriceArtIcon(sprite);
                    });
                }
                else
                    _model.ArtData.OnIconLoaded += setCoinsPriceArtIcon;
            }
        }

        /// <summary>
        /// Skips the update once the Image compares equal to null, e.g. after it is destroyed.
        /// </summary>
        private void setCoinsPriceArtIcon(Sprite sprite)
        {
            if (_coinsPriceArtImage == null)
                return;

            _coinsPriceArtImage.sprite = sprite;
        }

        /// <summary>
        /// Keeps the two payment toggles exclusive: turning one on turns the other off, and that
        /// toggle's false event returns at the top. Off events never change the stored option.
        /// </summary>
        private void switchSelectedButton(bool active, PaymentOption option)
        {
            if (!active)
                return;

            switch (option)
            {
                case PaymentOption.Crystals:
                    _coinsBuyToggle.isOn = false;
                    break;
                case PaymentOption.Coins:
                    _crystalsBuyToggle.isOn = false;
                    break;
            }

            _selectedPaymentOption = option;
        }
    }
}
