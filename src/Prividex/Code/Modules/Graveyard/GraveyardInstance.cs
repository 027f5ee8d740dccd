/*
 * Runs a graveyard countdown screen with two ways out: paying a buyout fee or spinning three item
 * wheels in a play-with-death round. Start reads the time, fee and links from the game model's raw
 * XML into a GraveyardModel, then keeps two countdowns going: the model's, which drives the rules,
 * and the view's, which drives the displayed text. Spin lays out items on the wheels, asks the
 * server for a combination, scrolls each wheel to the chosen item and then opens a result window.
 * Once time runs out, the game state is polled every three seconds. Teardown in OnDestroy sets
 * isDestroyed so that callbacks arriving later do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.PvrSequence.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Prividex.Code.Modules.Graveyard
{
    internal class GraveyardInstance : MonoBehaviour, IBattlefieldDestroyedResponder
    {
        #region SerializedFields

        [SerializeField] private AbstractConvergence convergence;
        [SerializeField] private CanvasGroup root;
        [SerializeField] private CanvasGroup regularContentRoot;
        [SerializeField] private CanvasGroup playContentRoot;
        [SerializeField] private CanvasGroup bewareMessage;
        [SerializeField] private TextMeshProUGUI timeField1;
        [SerializeField] private TextMeshProUGUI timeField2;
        [SerializeField] private GameObject playChoiceRoot;
        [SerializeField] private GameObject feeMoneyBar;
        [SerializeField] private GameObject wheel1;
        [SerializeField] private GameObject wheel2;
        [SerializeField] private GameObject wheel3;
        [SerializeField] private List<Sprite> itemSprites;
        [SerializeField] private GameObject itemPrefab;
        [SerializeField] private Button payButton;
        [SerializeField] private Button playWithDeathButton;
        [SerializeField] private Button spinButton;
        [SerializeField] private Button closePlayButton;
        [SerializeField] private MyLayoutGroup wheelsLayout;
        [SerializeField] private uint wheel1SpinDelay;
        [SerializeField] private uint wheel2SpinDelay;
        [SerializeField] private uint wheel3SpinDelay;
        [SerializeField] private uint wheelSpinDuration;
        [SerializeField] private uint spinCycles;
        [SerializeField] private uint minimumSecondsToPlayWithDeath;
        [SerializeField] private GameObject pouringSandSequenceGameObject;
        [SerializeField] private RawImage pouringSandRawImage;
        [SerializeField] private int pouringSandFps;

        #endregion

        private GraveyardModel model;
        private IGeneralMoneyView feeMoneyView;
        private string timeFormat1;
        private string timeFormat2;
        /// <summary>
        /// Starts at -1 so that the first assignment of any non-negative value counts as a change
        /// and draws the time text.
        /// </summary>
        private int viewSecondsLeft = -1;
        private IMainHostNameProvider hostProvider;
        private IGameStateChangeChecker gameStateChangeChecker;
        private ITweener tweener;
        /// <summary>
        /// Tween that counts model.SecondsLeft down to zero; it is restarted when the server sends
        /// a new time after a spin.
        /// </summary>
        private ITween modelTimerTween;
        /// <summary>
        /// A separate countdown for the displayed time. It keeps running while a spin is in
        /// progress and is resynced to the model only after a spin result is processed.
        /// </summary>
        private ITween viewTimerTween;
        private IEnumerator checkStateCoroutine;
        /// <summary>
        /// True from a successful Spin start until the round ends. While set,
        /// ProcessModelSecondsLeft does not start state polling.
        /// </summary>
        private bool spinning;
        private IUiManager uiManager;
        private bool isDestroyed;
        private IRawLocalizationDataProvider localization;

        private int ViewSecondsLeft
        {
            get => viewSecondsLeft;
            // The setter ignores equal values, so a tween writing the same integer every frame
            // redraws the text only when the second actually changes.
            set
            {
                if (value == viewSecondsLeft)
                    return;

                viewSecondsLeft = value;
                ProcessViewSecondsLeft();
            }
        }

        private void Awake()
        {
            // Registration is done in Awake so the convergence can reach this instance, for
            // example for RespondToBattlefieldDestroyed, before Start runs.
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            // Stops the polling loop and kills both countdown tweens so that none of them touches
            // destroyed UI objects afterwards.
            convergence?.Unregister(this);

            if (checkStateCoroutine != null)
            {
                StopCoroutine(checkStateCoroutine);
                checkStateCoroutine = null;
            }

            modelTimerTween?.Kill();
            modelTimerTween = null;

            viewTimerTween?.Kill();
            viewTimerTween = null;

            isDestroyed = true;
        }

        private IEnumerator Start()
        {
            localization = convergence.Ask<IRawLocalizationDataProvider>();

            // The sand image is made transparent until the sequence reports that it has started
            // playing, so the image is not visible before the sequence starts. The local handler
            // then restores the saved color and unsubscribes itself, so it runs only once.
            var originalPouringSandColor = pouringSandRawImage.color;

            pouringSandRawImage.color = Color.clear;

            var fileName = "play_with_death_hourglass_sand.json";

            var staticsHostUrl = convergence.Ask<IStaticsHostUrlProvider>().GetStaticsHostUrl();
            var url = $"{staticsHostUrl}files/unity/external_streaming_assets/miscellaneous/{PvrSuffix.GetSuffix()}/{fileName}";

            var pouringSandSequence = pouringSandSequenceGameObject.GetComponent<AbstractPvrSequence>();

            void PouringSandSequenceOnPlayStarted()
            {
                pouringSandSequence.OnPlayStart -= PouringSandSequenceOnPlayStarted;

                pouringSandRawImage.color = originalPouringSandColor;
            }

            pouringSandSequence.OnPlayStart += PouringSandSequenceOnPlayStarted;

            pouringSandSequence.PlayFromUrl(url, pouringSandFps);

            // The fields' design-time texts are kept as templates with %1 (minutes) and %2
            // (seconds) placeholders, which are filled in by ProcessViewSecondsLeft.
            timeFormat1 = timeField1.text;
            timeFormat2 = timeField2.text;

            root.blocksRaycasts = false;
            root.alpha = 0;
            playContentRoot.blocksRaycasts = false;
            playContentRoot.alpha = 0;
            regularContentRoot.blocksRaycasts = true;
            regularContentRoot.alpha = 1;
            bewareMessage.alpha = 1;
            feeMoneyView = feeMoneyBar.GetComponent<IGeneralMoneyView>();
            hostProvider = convergence.Ask<IMainHostNameProvider>();
            gameStateChangeChecker = convergence.Ask<IGameStateChangeChecker>();
            tweener = convergence.Ask<ITweener>();
            uiManager = convergence.Ask<IUiManager>();

            // Waits one frame before reading the game model. Everything above, including the
            // hidden root, is already set up by then.
            yield return null;

            var gameModelProvider = convergence.Ask<IGameModelProvider>();
            var gameModel = gameModelProvider.GetGameModel();

            if (gameModel.GameState != GameStates.Graveyard)
                throw new Exception($"Game State should be {GameStates.Graveyard}, but is {gameModel.GameState}, sorry.");

            model = new GraveyardModel {CanPlayWithDeath = true};

            var doc = gameModel.RawData;

            // Expects param elements, each with name and value children, under root/left_frame/fv.
            // Unknown names are ignored. A missing value becomes "0", while non-numeric text makes
            // int.Parse throw.
            var valuePairs = doc?.Root?.Element("left_frame")?.Element("fv")?.Elements("param");

            if (valuePairs != null)
            {
                foreach (var valuePair in valuePairs)
                {
                    string valueType = valuePair.Element("name")?.Value;

                    switch (valueType)
                    {
                        case "Time":
                            model.SecondsLeft = int.Parse(valuePair.Element("value")?.Value ?? "0");
                            break;
                        case "Fee":
                            model.Fee = int.Parse(valuePair.Element("value")?.Value ?? "0");
                            break;
                        case "ActionLnk":
                            model.BuyoutLink = valuePair.Element("value")?.Value;
                            break;
                        case "DeathGameURL":
                            model.PlayWithDeathLink = valuePair.Element("value")?.Value;
                            break;
                        case "holdGame":
                            // holdGame is read as an integer flag: any nonzero value disables
                            // play-with-death and 0 allows it.
                            model.CanPlayWithDeath = !Convert.ToBoolean(int.Parse(valuePair.Element("value")?.Value ?? "0"));
                            break;
                    }
                }
            }

            model.OnSecondsLeftChange += ProcessModelSecondsLeft;
            model.OnFeeChange += ProcessFee;
            model.OnCanPlayWithDeathValueChange += UpdateCanPlayWithDeath;

            // These first calls draw the initial state directly, because the change events
            // subscribed just above only fire on later changes.
            UpdateCanPlayWithDeath();

            TweenModelSeconds();
            TweenViewSeconds();
            ProcessFee();
            ProcessModelSecondsLeft();

            payButton.onClick.AddListener(Pay);
            playWithDeathButton.onClick.AddListener(GoPlayWithDeathContent);
            closePlayButton.onClick.AddListener(GoRegularContent);
            spinButton.onClick.AddListener(Spin);

            var battleIsRunning = convergence.Ask<IIsBattleRunning>()?.IsRunning ?? false;

            // While a battle is running the screen stays hidden, and RespondToBattlefieldDestroyed
            // reveals it later. Both paths go through ShowUp, which returns early once the object
            // is destroyed.
            if (!battleIsRunning)
                ShowUp();
        }

        private void ShowUp()
        {
            if (isDestroyed)
                return;

            root.alpha = 1;
            root.blocksRaycasts = true;
        }

        public void RespondToBattlefieldDestroyed()
        {
            ShowUp();
        }

        private void UpdateCanPlayWithDeath()
        {
            playChoiceRoot.SetActive(model.CanPlayWithDeath);
        }

        private void TweenModelSeconds()
        {
            modelTimerTween?.Kill();

            // Counts down from the current value to 0, passing SecondsLeft + 1 as the last
            // argument; for example, 90 seconds gives 91. Each write fires OnSecondsLeftChange,
            // which leads to ProcessModelSecondsLeft.
            modelTimerTween = tweener.TweenAnythingTo(() => model.SecondsLeft, value => model.SecondsLeft = value, 0, model.SecondsLeft + 1);
        }

        private void TweenViewSeconds()
        {
            viewTimerTween?.Kill();

            // Resyncs the displayed value to the model before starting a fresh countdown from it.
            ViewSecondsLeft = model.SecondsLeft;
            viewTimerTween = tweener.TweenAnythingTo(() => ViewSecondsLeft, value => ViewSecondsLeft = value, 0, ViewSecondsLeft + 1);
        }

        private void ProcessViewSecondsLeft()
        {
            // Example: 125 seconds gives Minutes 2 and Seconds 5, formatted as "2" and "05".
            var timeSpan = TimeSpan.FromSeconds(ViewSecondsLeft);

            timeField1.text = timeFormat1.Replace("%1", timeSpan.Minutes.ToString()).Replace("%2", timeSpan.Seconds.ToString("D2"));
            timeField2.text = timeFormat2.Replace("%1", timeSpan.Minutes.ToString()).Replace("%2", timeSpan.Seconds.ToString("D2"));
        }

        private void Spin()
        {
            // Both model.SecondsLeft and the uint minimum are widened for the comparison, so a
            // negative time also counts as below the minimum.
            if (model.SecondsLeft < minimumSecondsToPlayWithDeath)
            {
                convergence.Ask<IMessageDisplay>().ShowMessage(localization.GetLocalizedString("graveyard.min_time"));

                return;
            }

            // Hides the play choice through OnCanPlayWithDeathValueChange, so the same round
            // cannot be started again from the regular content.
            model.CanPlayWithDeath = false;

            spinning = true;

            tweener.TweenCanvasGroupAlphaTo(bewareMessage, 0, .25f);

            ChangeSpinAndCloseButtonsLock(true);

            var itemSpriteToNumber = new Dictionary<Sprite, int>();

            // Gives each sprite a 1-based number matching the combination ids used below.
            // Dictionary.Add throws if itemSprites contains the same sprite twice.
            for (var i = 0; i < itemSprites.Count; i++)
            {
                itemSpriteToNumber.Add(itemSprites[i], i + 1);
            }

            var wheelToNumberToItem = new Dictionary<GameObject, Dictionary<int, GameObject>>();
            var wheelToFirstItem = new Dictionary<GameObject, GameObject>();

            wheelsLayout.enabled = true;

            void PlaceItems(GameObject wheel)
            {
                var innerItemSprites = itemSprites.ToList();
                // Reorders a copy of the sprite list with a random comparison, so each wheel can
                // have its own item order.
                innerItemSprites.Sort((x, y) => Random.Range(-1, 1));

                var wheelItems = new Dictionary<int, GameObject>();
                wheelToNumberToItem.Add(wheel, wheelItems);

                var firstItemCreated = false;

                // Lays out spinCycles + 1 copies of the sequence. For example, 5 sprites and 3
                // cycles give 20 items per wheel. Only the copy from the last cycle is indexed by
                // number, so the target is always the farthest one, which gives the scrolling its
                // length.
                for (var cycle = 0; cycle < spinCycles + 1; cycle++)
                {
                    foreach (var sprite in innerItemSprites)
                    {
                        var instantiatedItem = Instantiate(itemPrefab, wheel.transform);
                        var button = instantiatedItem.GetComponent<PlayWithDeathItemBindings>();
                        button.Image.sprite = sprite;
                        button.Image.SetNativeSize();

                        if (!firstItemCreated)
                        {
                            wheelToFirstItem.Add(wheel, instantiatedItem);
                            firstItemCreated = true;
                        }

                        if (cycle == spinCycles)
                            wheelItems.Add(itemSpriteToNumber[sprite], instantiatedItem);
                    }
                }
            }

            PlaceItems(wheel1);
            PlaceItems(wheel2);
            PlaceItems(wheel3);

            // The layout is rebuilt while enabled so every item's position is computed. It is then
            // disabled so the positions that SpinWheel reads stay fixed while the wheels are
            // moved.
            LayoutRebuilder.ForceRebuildLayoutImmediate(wheelsLayout.GetComponent<RectTransform>());

            wheelsLayout.enabled = false;

            var xmlLoader = convergence.Ask<IXmlLoader>();

            var mainHostUrl = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();

            // The stored link is unescaped and appended to the main host URL. The wheels are
            // already built before the response arrives.
            xmlLoader.FetchAsync(url: mainHostUrl + UnityWebRequest.UnEscapeURL(model.PlayWithDeathLink),
                onResult: xDocument =>
                {
                    var error = xDocument?.Root?.Attribute("error")?.Value;

                    if (error == "0")
                    {
                        var combination = xDocument.Root.Element("combination");

                        // -1 marks a missing money or time element, and in that case the current
                        // value is kept.
                        var moneyRaw = int.Parse(combination?.Element("money")?.Value ?? "-1");
                        
                        if (moneyRaw != -1)
                            model.Fee = moneyRaw;

                        var secondsLeft = int.Parse(combination?.Element("time")?.Value ?? "-1");

                        if (secondsLeft != -1)
                        {
                            model.SecondsLeft = secondsLeft;

                            TweenModelSeconds();
                        }

                        var combinationId = int.Parse(combination?.Element("id")?.Value ?? "7");

                        // A valid id lines up the same item on all three wheels. Otherwise each
                        // wheel gets a random number, and the loop keeps drawing until the three
                        // are not all equal. It always runs at least once because all three start
                        // at 0.
                        if (combinationId >= 1 && combinationId <= itemSprites.Count)
                        {
                            SpinWheel(wheel1, combinationId, wheel1SpinDelay);
                            SpinWheel(wheel2, combinationId, wheel2SpinDelay);
                            SpinWheel(wheel3, combinationId, wheel3SpinDelay);
                        }
                        else
                        {
                            var randomValue1 = 0;
                            var randomValue2 = 0;
                            var randomValue3 = 0;

                            while (randomValue1 == randomValue2 && randomValue2 == randomValue3)
                            {
                                randomValue1 = Mathf.RoundToInt(Random.Range(1, itemSprites.Count));
                                randomValue2 = Mathf.RoundToInt(Random.Range(1, itemSprites.Count));
                                randomValue3 = Mathf.RoundToInt(Random.Range(1, itemSprites.Count));
                            }

                            SpinWheel(wheel1, randomValue1, wheel1SpinDelay);
                            SpinWheel(wheel2, randomValue2, wheel2SpinDelay);
                            SpinWheel(wheel3, randomValue3, wheel3SpinDelay);
                        }

                        void SpinWheel(GameObject wheel, int itemNumber, float delay)
                        {
                            var firstItem = wheelToFirstItem[wheel];
                            var targetItem = wheelToNumberToItem[wheel][itemNumber];

                            // Distance, in the wheel's local space, from the first item to the
                            // target. Moving the wheel down by this amount brings the target to
                            // where the first item was.
                            var offset = targetItem.transform.localPosition.y - firstItem.transform.localPosition.y;

                            var wheelTransform = wheel.transform;
                            var wheelLocalPosition = wheelTransform.localPosition;
                            
                            tweener.TweenTransformLocalPositionTo(wheelTransform,
                                new Vector3(wheelLocalPosition.x, wheelLocalPosition.y - offset, wheelLocalPosition.z),
                                wheelSpinDuration, delay);
                        }

                        // The window opens only after the slowest wheel finishes: the largest
                        // start delay plus the shared duration. For example, delays of 0, 200 and
                        // 400 with a duration of 1000 give 1400.
                        var max = Mathf.Max(wheel1SpinDelay, wheel2SpinDelay, wheel3SpinDelay) + wheelSpinDuration;
                        tweener.DelayedCall(max, () => OpenResultsWindow((PlayWithDeathSpinCombinations) combinationId));
                    }
                    else
                    {
                        // On a server error, the message is shown if it has text, the round is
                        // unlocked, and the time is re-evaluated so that polling can start if time
                        // is already out.
                        if (!string.IsNullOrWhiteSpace(error))
                            convergence.Ask<IMessageDisplay>().ShowMessage(error);

                        spinning = false;
                        ChangeSpinAndCloseButtonsLock(false);
                        ProcessModelSecondsLeft();

                        gameStateChangeChecker.CheckGameStateChange();
                    }
                },
                onConnectionError: _ =>
                {
                    // A connection failure unlocks the round the same way, but skips the game
                    // state check.
                    convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();

                    spinning = false;
                    ChangeSpinAndCloseButtonsLock(false);
                    ProcessModelSecondsLeft();
                });
        }

        private void OpenResultsWindow(PlayWithDeathSpinCombinations combination)
        {
            var instantiatedWindow = uiManager.OpenArbitraryUi(Uis.PlayWithDeathResult);
            var compoud = instantiatedWindow.GetComponent<PlayWithDeathResultWindowCompound>();

            // ProcessSpinCombination runs only through the window's callback, so the screen stays
            // locked until the result window reports back.
            compoud.Make(convergence, combination, () => ProcessSpinCombination(combination));
        }

        private void ProcessSpinCombination(PlayWithDeathSpinCombinations combination)
        {
            if (isDestroyed)
                return;

            // After the round, the state is checked and the visible countdown is resynced to the
            // model, which may have been updated by the server's time.
            gameStateChangeChecker.CheckGameStateChange();

            TweenViewSeconds();

            switch (combination)
            {
                case PlayWithDeathSpinCombinations.DrBone1:
                case PlayWithDeathSpinCombinations.DrBone2:
                case PlayWithDeathSpinCombinations.DrBone3:
                case PlayWithDeathSpinCombinations.Skull1:
                case PlayWithDeathSpinCombinations.Skull2:
                case PlayWithDeathSpinCombinations.Skull3:
                    // Only these listed combinations end the round here. For any other
                    // combination, spinning stays true and the spin and close buttons stay locked.
                    spinning = false;
                    GoRegularContent();
                    ChangeSpinAndCloseButtonsLock(false);
                    break;
            }
        }

        private void ChangeSpinAndCloseButtonsLock(bool locked)
        {
            closePlayButton.interactable = !locked;
            spinButton.interactable = !locked;
        }

        private void ProcessFee()
        {
            feeMoneyView.UpdateFromValues(model.Fee);
        }

        private void ProcessModelSecondsLeft()
        {
            // Runs on every model tick, so play-with-death is switched off as soon as the
            // remaining time drops below the minimum.
            if (model.SecondsLeft < minimumSecondsToPlayWithDeath)
                model.CanPlayWithDeath = false;

            if (spinning)
                return;

            if (model.SecondsLeft <= 0)
            {
                // Any earlier polling loop is stopped before a new one starts, so only one loop
                // runs even though this branch runs again on each later tick at zero.
                if (checkStateCoroutine != null)
                    StopCoroutine(checkStateCoroutine);

                checkStateCoroutine = CheckStateContinuously();
                StartCoroutine(checkStateCoroutine);
            }
        }

        private IEnumerator CheckStateContinuously()
        {
            // Polls until stopped, either by a later restart in ProcessModelSecondsLeft or by
            // OnDestroy.
            while (true)
            {
                gameStateChangeChecker.CheckGameStateChange();

                yield return new WaitForSeconds(3);
            }
            // ReSharper disable once IteratorNeverReturns
        }

        private void Pay()
        {
            var xmlLoader = convergence.Ask<IXmlLoader>();

            // The buyout link is unescaped with Uri.UnescapeDataString, while the spin link uses
            // UnityWebRequest.UnEscapeURL. The state check runs on every response, whether it
            // succeeded or not.
            xmlLoader.FetchAsync(hostProvider.GetMainHostUrl() + Uri.UnescapeDataString(model.BuyoutLink),
                xDocument =>
                {
                    var error = xDocument?.Root?.Attribute("error")?.Value;

                    // The error text is shown only when it is neither "0" nor blank.
                    if (error != "0" && !string.IsNullOrWhiteSpace(error))
                    {
                        convergence.Ask<IMessageDisplay>().ShowMessage(error);
                    }

                    gameStateChangeChecker.CheckGameStateChange();
                },
                _ =>
                {
                    convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
                });
        }

        private void GoPlayWithDeathContent()
        {
            // The outgoing group stops taking clicks at once, and the incoming group takes clicks
            // only after its fade completes, so neither responds during the transition.
            regularContentRoot.blocksRaycasts = false;
            tweener.TweenCanvasGroupAlphaTo(regularContentRoot, 0, .25f);
            tweener.TweenCanvasGroupAlphaTo(playContentRoot, 1, .25f)
                .OnComplete(() => playContentRoot.blocksRaycasts = true);
        }

        private void GoRegularContent()
        {
            // Mirrors GoPlayWithDeathContent: input moves back to the regular content once its
            // fade-in completes.
            playContentRoot.blocksRaycasts = false;
            tweener.TweenCanvasGroupAlphaTo(playContentRoot, 0, .25f);
            tweener.TweenCanvasGroupAlphaTo(regularContentRoot, 1, .25f)
                .OnComplete(() => regularContentRoot.blocksRaycasts = true);
        }
    }
}
