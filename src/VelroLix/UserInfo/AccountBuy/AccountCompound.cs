/*
 * Renders one account card in two modes. SetModel(UserInfo, AccountBuyModel) shows the player's
 * current account with a live expiry countdown. SetModel(Account) shows an offered account with
 * its price rows and reset button. Both modes load the icon asynchronously, rebuild the
 * description rows from the "<br>"-separated description, and resize the card. Cost rows report a
 * selection through OnToggle, which stores the index and enables buying. The buy and reset buttons
 * forward _id and that index to AccountBuyController.
 */
using System.Linq;
using System.Text;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.UserInfo.AccountBuy
{
    internal class AccountCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private TextMeshProUGUI _timeText;

        /// <summary>
        /// Remaining account time in whole seconds; Update counts it down only while it is
        /// positive.
        /// </summary>
        private int _accountSecondsLeft;
        /// <summary>
        /// Collects fractional frame time until at least one whole second can be subtracted.
        /// </summary>
        private float _secondsCounter;

        /// <summary>
        /// The spec and cost templates live under these roots; the cleanup loops skip them so they
        /// survive every rebuild.
        /// </summary>
        [SerializeField] private RectTransform _specsRoot;
        [SerializeField] private GameObject _specPrefab;
        [SerializeField] private GameObject _specsGo;
        [SerializeField] private GameObject _costsGo;
        [SerializeField] private GameObject _centerAndRightColumnGo;
        [SerializeField] private GameObject _costPrefab;
        [SerializeField] private RectTransform _costsRoot;
        [SerializeField] private GameObject _buyButtonGo;
        [SerializeField] private GameObject _resetButtonGo;

        [SerializeField] private TextMeshProUGUI _copperDescriptionText;
        [SerializeField] private TextMeshProUGUI _copperButtonText;

        [SerializeField] private AccountBuyController _accountBuyCompound;

        /// <summary>
        /// Lower bound for the card height in both SetModel variants.
        /// </summary>
        [SerializeField] private int _minimumHeight;


        /// <summary>
        /// userInfo.Account must equal some Account Title in the model, or First throws. When
        /// Current is 0, the text column is shown with unlimited expiry and no countdown; otherwise
        /// the countdown starts from AccountExpire.
        /// </summary>
        internal void SetModel(VelroLix.CharacterInfo.UserInfo userInfo, AccountBuyModel model) {
            Account account = model.Accounts.Where(a => a.Title == userInfo.Account).First();

            _descriptionText.text = userInfo.Account;
            // Clears any leftover fraction so it does not carry into the new countdown.
            _secondsCounter = 0;
            _resetButtonGo.SetActive(false);

            if (model.Current == 0) {
                _specsGo.SetActive(false);
                _costsGo.SetActive(false);

                _centerAndRightColumnGo.SetActive(true);

                _copperDescriptionText.text = Convergence.Ask<IRawLocalizationDataProvider>()
                    .GetLocalizedString("formManager.just_mortal");
                _timeText.text = Convergence.Ask<IRawLocalizationDataProvider>()
                    .GetLocalizedString("state.expiration_unlim");

                _accountSecondsLeft = 0;
            }
            else {
                _specsGo.SetActive(true);
                _costsGo.SetActive(true);

                _centerAndRightColumnGo.SetActive(false);

                _accountSecondsLeft = userInfo.AccountExpire;
                updateAccountExpirationDate();
            }

            // The image stays hidden until a texture arrives, and stays hidden for good when there
            // is no icon path.
            _image.enabled = false;
            if (!string.IsNullOrEmpty(userInfo.AccountIcon)) {
                ITextureProvider textureProvider = Convergence.Ask<ITextureProvider>();
                IGameModel gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();
                IMainHostNameProvider mainHostNameProvider = Convergence.Ask<IMainHostNameProvider>();

                string remoteTextureSource = mainHostNameProvider.GetMainHostUrl() + userInfo.AccountIcon;

                textureProvider.GetRemoteTextureAsync(remoteTextureSource, texture =>
                {
                    // Unity's overloaded == reports destroyed objects as null, so a late texture
                    // is dropped once the card is gone.
                    if (this == null || gameObject == null) {
                        // Whoops, asynchronous callback raced against objects destruction!
                        return;
                    }

                    // The sprite spans the whole texture, has a centred pivot and uses 1 pixel per
                    // unit.
                    Sprite sprite = Sprite.Create
                    (
                        texture,
                        new Rect(Vector2.zero,
                            new Vector2(texture.width, texture.height)),
                        Vector2.one * 0.5f,
                        1f
                    );

                    _image.sprite = sprite;
                    _image.enabled = true;
                });
            }

            // Destroy is deferred until the end of the frame, so childCount and the indexes stay
            // stable throughout this loop.
            for (int i = 0; i < _specsRoot.childCount; i++) {
                if (_specsRoot.GetChild(i).gameObject != _specPrefab) {
                    Destroy(_specsRoot.GetChild(i).gameObject);
                }
            }

            // Example: "A<br>B<br>C" gives three rows, and rows 0 and 2 get a background.
            // StringSplitOptions.None keeps empty parts, so a trailing "<br>" adds a blank row.
            var descrs = account.Description.Split(new[] {"<br>"}, System.StringSplitOptions.None);
            for (int i = 0; i < descrs.Length; i++) {
                _specPrefab.InstantiateUnder<AccountSpecRowCompound>(_specsRoot)
                    .SetModel(descrs[i], i % 2 == 0);
            }

            // Costs end up hidden in both branches above; only the specs visibility from the else
            // branch survives.
            _costsGo.SetActive(false);

            
            // Height is the prefab's row height times the row count, not each row's measured size.
            // For example, 3 rows of 30 give 90, plus 48 gives 138, and the card then takes the
            // larger of that and _minimumHeight.
            var specsHeight = descrs.Length * _specPrefab.Rect().sizeDelta.y;            
            this.Rect().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Max(_minimumHeight, specsHeight + 48 /*magic number*/));
        }

        

        /// <summary>
        /// Offered-account mode: stores _id for the buy and reset buttons, clears the timer text
        /// and shows the reset button. _accountSecondsLeft is not touched here.
        /// </summary>
        internal void SetModel(Account account) {
            _id = account.Id;
            if (account.Id == 17) // Copper
            {
                _descriptionText.text = Convergence.Ask<IRawLocalizationDataProvider>()
                    .GetLocalizedString("formManager.cooper");
            }
            else {
                _descriptionText.text = account.Title;
            }
            _timeText.text = string.Empty;
            _resetButtonGo.SetActive(true);

            if (!string.IsNullOrEmpty(account.Icon)) {
                ITextureProvider textureProvider = Convergence.Ask<ITextureProvider>();
                IGameModel gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();
                IMainHostNameProvider mainHostNameProvider = Convergence.Ask<IMainHostNameProvider>();

                string remoteTextureSource = mainHostNameProvider.GetMainHostUrl() + account.Icon;

                textureProvider.GetRemoteTextureAsync(remoteTextureSource, texture =>
                {
                    if (this == null || gameObject == null) {
                        // Whoops, asynchronous callback raced against objects destruction!
                        return;
                    }

                    Sprite sprite = Sprite.Create
                    (
                        texture,
                        new Rect(Vector2.zero,
                            new Vector2(texture.width, texture.height)),
                        Vector2.one * 0.5f,
                        1f
                    );

                    _image.sprite = sprite;
                    _image.enabled = true;
                });
            }

            for (int i = 0; i < _specsRoot.childCount; i++) {
                if (_specsRoot.GetChild(i).gameObject != _specPrefab) {
                    Destroy(_specsRoot.GetChild(i).gameObject);
                }
            }

            var descrs = account.Description.Split(new[] {"<br>"}, System.StringSplitOptions.None);
            var specsHeight = 0f;
            // Here the height is summed from the instantiated rows, because each row sizes itself
            // to its wrapped text inside SetModel.
            for (int i = 0; i < descrs.Length; i++) {
                var specCompound = _specPrefab.InstantiateUnder<AccountSpecRowCompound>(_specsRoot);
                specCompound.SetModel(descrs[i], i % 2 == 0);
                specsHeight += specCompound.Rect().sizeDelta.y;
            }

            // Keeps the cost template and the buy button, which share this root with the generated
            // rows.
            for (int i = 0; i < _costsRoot.childCount; i++) {
                if (_costsRoot.GetChild(i).gameObject != _costPrefab
                    && _costsRoot.GetChild(i).gameObject != _buyButtonGo) {
                    Destroy(_costsRoot.GetChild(i).gameObject);
                }
            }

            // Each row gets its position i; OnToggle receives it and AccountBuyController uses it
            // to index account.Costs, so row order must match the Costs order.
            for (int i = 0; i < account.Costs.Length; i++) {
                _costPrefab.InstantiateUnder<AccountCostRowCompound>(_costsRoot)
                    .SetModel(account.Costs[i], i);
            }

            // A large index places the buy button last, after the freshly created cost rows.
            _buyButtonGo.transform.SetSiblingIndex(int.MaxValue);

            _costsGo.SetActive(true);

            var accHeight = specsHeight;
            var costsHeight = (account.Costs.Length * _costPrefab.Rect().sizeDelta.y)
                              + _buyButtonGo.Rect().sizeDelta.y;
            // Only the specs height, plus the fixed margin, sets the card height, floored at
            // _minimumHeight.
            this.Rect().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Max(_minimumHeight, accHeight + 48 /*magic number*/));
            GetComponent<Image>().enabled = true;

            // For this id the specs and costs are hidden again, and the side column shows the raw
            // description instead.
            if (account.Id == 17) // Copper
            {
                _specsGo.SetActive(false);
                _costsGo.SetActive(false);

                _centerAndRightColumnGo.SetActive(true);

                _copperDescriptionText.text = account.Description;
            }
            else {
                _specsGo.SetActive(true);
                _costsGo.SetActive(true);

                _centerAndRightColumnGo.SetActive(false);
            }
        }

        /// <summary>
        /// Stays -1 until SetModel(Account) runs; the current-account variant never sets it.
        /// </summary>
        private int _id = -1;

        /// <summary>
        /// Switches off every other row's toggle without firing its listener, makes the buy button
        /// interactable and remembers the index. This assumes a row's position among the found
        /// components equals the costIndex it was given.
        /// </summary>
        internal void OnToggle(int costIndex) {
            var costRowCompounds = _costsRoot.GetComponentsInChildren<AccountCostRowCompound>();

            for (int i = 0; i < costRowCompounds.Length; i++) {
                if (i == costIndex) {
                    continue;
                }

                costRowCompounds[i].SetIsOff();
            }

            _buyButtonGo.GetComponentInChildren<CanvasGroup>().interactable = true;

            _selectedCostIndex = costIndex;
        }

        /// <summary>
        /// Splits the remaining seconds using 30-day months. For example, 3,000,000 s is 50,000
        /// min, which gives 20 min; 833 h gives 17 h; 34 days gives 4 days and 1 month, so the text
        /// reads "1 m 4 d 17 h 20 min". Zero parts are omitted and seconds are never shown, so
        /// anything under a minute yields empty text.
        /// </summary>
        private void updateAccountExpirationDate() {
            int seconds = _accountSecondsLeft % 60;
            int minutes = (_accountSecondsLeft / 60) % 60;
            int hours = ((_accountSecondsLeft / 60) / 60) % 24;
            int days = (((_accountSecondsLeft / 60) / 60) / 24) % 30;
            int months = (((_accountSecondsLeft / 60) / 60) / 24) / 30;

            StringBuilder accountExpirationTextSb = new StringBuilder();

            if (months > 0) {
                accountExpirationTextSb.Append($"{months} {Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("formManager.month_short")} ");
            }
            if (days > 0) {
                accountExpirationTextSb.Append($"{days} {Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("formManager.days_short")} ");
            }
            if (hours > 0) {
                accountExpirationTextSb.Append($"{hours} {Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("formManager.hour_short")} ");
            }
            if (minutes > 0) {
                accountExpirationTextSb.Append($"{minutes} {Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("formManager.minutes_short")} ");
            }

            _timeText.text = accountExpirationTextSb.ToString();
        }

        /// <summary>
        /// Subtracts only whole seconds and keeps the remainder. For example, frames of 0.4 s reach
        /// 1.2 on the third frame; one second is removed and 0.2 carries over.
        /// </summary>
        private void Update() {
            if (_accountSecondsLeft > 0) {
                _secondsCounter += Time.deltaTime;
                var seconds = Mathf.FloorToInt(_secondsCounter);

                _secondsCounter -= seconds;

                if (seconds > 0) {
                    _accountSecondsLeft -= seconds;
                    updateAccountExpirationDate();
                }
            }
        }

        /// <summary>
        /// Stays -1 until a cost row is switched on.
        /// </summary>
        private int _selectedCostIndex = -1;

        public void OnBuyButtonClicked() {
            _accountBuyCompound.OnBuy(_id, _selectedCostIndex);
        }

        public void OnResetButtonClicked() {
            _accountBuyCompound.OnReset(_id);
        }
    }
}
