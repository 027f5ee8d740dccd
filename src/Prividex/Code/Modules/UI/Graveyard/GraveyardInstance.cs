/*
 * Runs the cemetery screen. Start checks the game state and reads the time left, fee, buyout and
 * play links and a hold flag from the game model's XML into a GraveyardModel, then counts the
 * remaining time down in the model and in the displayed timer. The pay and spin buttons each send
 * a request built from the main host URL plus a link held by the model. A successful spin fills
 * three wheels with shuffled item sprites, scrolls each wheel to the item for the returned
 * combination, and opens a result window after the longest delay; the window's callback then
 * resets the screen. Model events update the fee bar, the play choice and the countdown check,
 * which polls the game state every three seconds once time has run out and no spin is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.PvrSequence.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Graveyard
{
    /// <summary>
    /// Start keeps the screen hidden while a battle runs, and RespondToBattlefieldDestroyed reveals
    /// it afterwards.
    /// </summary>
    internal class GraveyardInstance
        : AbstractUiConfig,
          IBattlefieldDestroyedResponder
    {
        /// <summary>
        /// Result window prefab that OpenResultsWindow opens once the wheels have stopped.
        /// </summary>
        [SerializeField]
        private PlayWithDeathResultWindowCompound prefab;

        /// <summary>
        /// Outer group that Start makes invisible and non-clickable; ShowUp reveals it.
        /// </summary>
        [SerializeField]
        private CanvasGroup root;

        /// <summary>
        /// Shown at start; crossfades with playContentRoot through GoRegularContent and
        /// GoPlayWithDeathContent.
        /// </summary>
        [SerializeField]
        private CanvasGroup regularContentRoot;

        [SerializeField]
        private CanvasGroup playContentRoot;

        /// <summary>
        /// Fully visible at start and faded out when a spin begins.
        /// </summary>
        [SerializeField]
        private CanvasGroup bewareMessage;

        /// <summary>
        /// The text set in the editor is kept as a template, with %1 for minutes and %2 for
        /// two-digit seconds.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI timeField1;

        [SerializeField]
        private TextMeshProUGUI timeField2;

        /// <summary>
        /// Active only while model.CanPlayWithDeath is true.
        /// </summary>
        [SerializeField]
        private GameObject playChoiceRoot;

        /// <summary>
        /// Must carry a component implementing IGeneralMoneyView, which displays the fee.
        /// </summary>
        [SerializeField]
        private GameObject feeMoneyBar;

        /// <summary>
        /// Each wheel parents its item instances, and Spin tweens the wheel's local y to scroll
        /// them.
        /// </summary>
        [SerializeField]
        private GameObject wheel1;

        [SerializeField]
        private GameObject wheel2;

        [SerializeField]
        private GameObject wheel3;

        /// <summary>
        /// The sprite at index i is item number i + 1, so server combination ids 1..Count pick one
        /// sprite; sprites must be distinct, because they become dictionary keys in Spin.
        /// </summary>
        [SerializeField]
        private List<Sprite> itemSprites;

        /// <summary>
        /// Must have a PlayWithDeathItemBindings component whose Image shows the sprite.
        /// </summary>
        [SerializeField]
        private GameObject itemPrefab;

        [SerializeField]
        private Button payButton;

        [SerializeField]
        private Button playWithDeathButton;

        [SerializeField]
        private Button spinButton;

        [SerializeField]
        private Button closePlayButton;

        /// <summary>
        /// Enabled only for the single forced rebuild in Spin, so the new items get fixed
        /// positions, and disabled again before the wheels move.
        /// </summary>
        [SerializeField]
        private MyLayoutGroup wheelsLayout;

        /// <summary>
        /// Per-wheel start delay passed to the wheel tween; the largest delay plus
        /// wheelSpinDuration schedules the result window.
        /// </summary>
        [SerializeField]
        private uint wheel1SpinDelay;

        [SerializeField]
        private uint wheel2SpinDelay;

        [SerializeField]
        private uint wheel3SpinDelay;

        [SerializeField]
        private uint wheelSpinDuration;

        /// <summary>
        /// Each wheel gets spinCycles + 1 copies of the sprite set, and only the last copy holds
        /// target items. With 4 sprites and spinCycles 2 that is 12 items, and the target is among
        /// the last 4.
        /// </summary>
        [SerializeField]
        private uint spinCycles;

        /// <summary>
        /// Below this many seconds, Spin only shows a message, and ProcessModelSecondsLeft clears
        /// CanPlayWithDeath.
        /// </summary>
        [SerializeField]
        private uint minimumSecondsToPlayWithDeath;

        [SerializeField]
        private GameObject pouringSandSequenceGameObject;

        [SerializeField]
        private RawImage pouringSandRawImage;

        [SerializeField]
        private int pouringSandFps;

        /// <summary>
        /// Assigned only in the second frame of Start, and button listeners are attached only after
        /// that, so clicks never reach a null model.
        /// </summary>
        private GraveyardModel model;
        private IGeneralMoneyView           feeMoneyView;
        private string timeFormat1;
        private string timeFormat2;
        private IMainHostNameProvider     hostProvider;
        private IGameStateChangeChecker   gameStateChangeChecker;
        private ITweener                  tweener;
        /// <summary>
        /// Separate tweens: the model one counts model.SecondsLeft down, and the view one counts
        /// the displayed value; after a spin changes the model time, the display keeps its old
        /// countdown until ProcessSpinCombination restarts the view tween.
        /// </summary>
        private ITween                    modelTimerTween;
        private ITween                    viewTimerTween;
        /// <summary>
        /// Handle kept so that a running poll can be stopped before a restart and in OnDestroy.
        /// </summary>
        private IEnumerator               checkStateCoroutine;
        /// <summary>
        /// True from a valid Spin until the result is processed or the request fails; while it is
        /// true, reaching zero time does not start polling.
        /// </summary>
        private bool                      spinning;
        private IUiManager                uiManager;


        /// <summary>
        /// Starts at -1, so the first assignment of a real count differs from it and renders the
        /// text.
        /// </summary>
        private int viewSecondsLeft = -1;

        /// <summary>
        /// The setter skips equal values, so the text fields are rebuilt only when the value
        /// actually changes.
        /// </summary>
        private int ViewSecondsLeft
        {
            get => viewSecondsLeft;
            set
            {
                if (value == viewSecondsLeft)
                {
                    return;
                }

                viewSecondsLeft = value;
                ProcessViewSecondsLeft();
            }
        }


        /// <summary>
        /// Set in OnDestroy and checked by ShowUp, ProcessSpinCombination and EndFailedSpin, which
        /// can be reached from callbacks that arrive after destruction.
        /// </summary>
        private bool isDestroyed;

        private IRawLocalizationDataProvider localization;

        private void Awake()
        {
            MainConvergence.Register(this);
        }

        /// <summary>
        /// Stops the poll and kills both countdown tweens, so nothing keeps writing to the model or
        /// the text fields of a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            MainConvergence.Unregister(this);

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

        /// <summary>
        /// Runs as a coroutine: the first frame uses only serialized references and services, and
        /// the second frame reads the game model. It throws, ending setup before any button is
        /// wired, if the state is not Cemetery.
        /// </summary>
        private IEnumerator Start()
        {
            localization = MainConvergence.Ask<IRawLocalizationDataProvider>();
            // The sand image stays transparent until the sequence reports that playing has
            // started, then gets its original colour back.
            var pouringSandRawOriginalColor = pouringSandRawImage.color;
            pouringSandRawImage.color = Color.clear;
            var url = MainConvergence.Ask<IStaticsHostUrlProvider>().GetStaticsHostUrl()
                    + "files/unity/external_streaming_assets/miscellaneous/" + PvrSuffix.GetSuffix()
                    + "/play_with_death_hourglass_sand.json";
            var pouringSandSequence = pouringSandSequenceGameObject.GetComponent <AbstractPvrSequence>();

            // Unsubscribes itself, so the colour is restored only on the first play start.
            void HandlePouringSandPlayStart()
            {
                pouringSandSequence.OnPlayStart -= HandlePouringSandPlayStart;
                pouringSandRawImage.color       =  pouringSandRawOriginalColor;
            }

            pouringSandSequence.OnPlayStart += HandlePouringSandPlayStart;
            pouringSandSequence.PlayFromUrl(url, pouringSandFps);
            // Templates are captured before TweenViewSeconds first writes into the fields and
            // replaces the placeholders.
            timeFormat1 = timeField1.text;
            timeFormat2 = timeField2.text;
            root.blocksRaycasts           = false;
            root.alpha               = 0f;
            playContentRoot.blocksRaycasts      = false;
            playContentRoot.alpha               = 0f;
            regularContentRoot.blocksRaycasts   = true;
            regularContentRoot.alpha            = 1f;
            bewareMessage.alpha                 = 1f;
            feeMoneyView              = feeMoneyBar.GetComponent<IGeneralMoneyView>();
            hostProvider              = MainConvergence.Ask<IMainHostNameProvider>();
            gameStateChangeChecker    = MainConvergence.Ask<IGameStateChangeChecker>();
            tweener                   = MainConvergence.Ask<ITweener>();
            uiManager                 = MainConvergence.Ask<IUiManager>();
            yield return null; //ожидание проинициализации всех синглтонов
            var gameModelProvider     = MainConvergence.Ask<IGameModelProvider>();
            var gameModel             = gameModelProvider.GetGameModel();
            if (gameModel.GameState != GameStates.Cemetery)
            {
                throw new Exception("Game State should be " + GameStates.Cemetery
                                                            + ", but is "
                                                            + gameModel.GameState + ", sorry.");
            }
            // CanPlayWithDeath starts true, and only a non-zero holdGame param turns it off here.
            model = new GraveyardModel
            {
                CanPlayWithDeath = true,
            };
            var xDocument = gameModel.RawData;
            // Expected shape: root/left_frame/fv holding param elements, each with name and value
            // children. Unknown names are ignored, a missing value parses as 0, and non-numeric
            // numbers make int.Parse throw.
            var paramElements = xDocument?.Root?.Element("left_frame")?.Element("fv")?.Elements("param");
            if (paramElements != null)
            {
                foreach (var paramElement in paramElements)
                {
                    var name = paramElement.Element("name")?.Value;
                    switch (name)
                    {
                        case "Time":
                            model.SecondsLeft = int.Parse(paramElement.Element("value")?.Value ?? "0");
                            break;
                        case "Fee":
                            model.Fee = int.Parse(paramElement.Element("value")?.Value ?? "0");
                            break;
                        case "ActionLnk":
                            model.BuyoutLink = paramElement.Element("value")?.Value;
                            break;
                        case "DeathGameURL":
                            model.PlayWithDeathLink = paramElement.Element("value")?.Value;
                            break;
                        case "holdGame":
                            // A value of 1, or any non-zero number, means play is held, so
                            // CanPlayWithDeath becomes false; 0 keeps it true.
                            model.CanPlayWithDeath = !Convert.ToBoolean(int.Parse(paramElement.Element("value")?.Value ?? "0"));
                            break;
                    }
                }
            }
            // Handlers are attached after parsing, and the calls below render the parsed state
            // once. ProcessModelSecondsLeft runs last, so a time already at or below zero starts
            // polling straight away.
            model.OnSecondsLeftChange          += ProcessModelSecondsLeft;
            model.OnFeeChange                  += ProcessFee;
            model.OnCanPlayWithDeathValueChange += UpdateCanPlayWithDeath;
            UpdateCanPlayWithDeath();
            TweenModelSeconds();
            TweenViewSeconds();
            ProcessFee();
            ProcessModelSecondsLeft();
            payButton.onClick.AddListener(Pay);
            playWithDeathButton.onClick.AddListener(GoPlayWithDeathContent);
            closePlayButton.onClick.AddListener(GoRegularContent);
            spinButton.onClick.AddListener(Spin);
            // If IIsBattleRunning is not available, the screen counts as free to show; otherwise
            // it waits for RespondToBattlefieldDestroyed.
            var isBattleRunning = MainConvergence.Ask<IIsBattleRunning>()?.IsRunning ?? false;
            if (!isBattleRunning)
            {
                ShowUp();
            }
        }

        private void ShowUp()
        {
            if (isDestroyed)
            {
                return;
            }

            root.alpha         = 1;
            root.blocksRaycasts= true;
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
            // Kills the previous tween so only one writer drives SecondsLeft. The target is 0 and
            // the last argument is one more than the start value, so 90 seconds gives 91 and a
            // zero time still gives 1.
            modelTimerTween?.Kill();
            modelTimerTween = tweener.TweenAnythingTo(() => model.SecondsLeft,
                                                      value => model.SecondsLeft = value,
                                                      0,
                                                      model.SecondsLeft + 1);
        }

        private void TweenViewSeconds()
        {
            viewTimerTween?.Kill();
            // Resynchronises the displayed value with the model before the new tween, for example
            // after a spin changed the remaining time.
            ViewSecondsLeft = model.SecondsLeft;
            viewTimerTween = tweener.TweenAnythingTo(()      => ViewSecondsLeft,
                                                            value => ViewSecondsLeft = value,
                                                            0,
                                                            ViewSecondsLeft + 1);
        }

        private void ProcessViewSecondsLeft()
        {
            // TimeSpan.Minutes is only the minutes component, so 125 seconds gives "2" and "05",
            // and 3725 seconds (1 h 2 min 5 s) also shows 2 and 05.
            var periodOfTime = TimeSpan.FromSeconds(ViewSecondsLeft);

            timeField1.text = timeFormat1
                              .Replace("%1", periodOfTime.Minutes.ToString())
                              .Replace("%2", periodOfTime.Seconds.ToString("D2"));
            timeField2.text = timeFormat2
                              .Replace("%1", periodOfTime.Minutes.ToString())
                              .Replace("%2", periodOfTime.Seconds.ToString("D2"));
        }

        private void Spin()
        {
            // Too little time only shows a localized message and leaves every state unchanged.
            if (model.SecondsLeft < minimumSecondsToPlayWithDeath)
            {
                MainConvergence.Ask<IMessageDisplay>()
                               .ShowMessage(localization.GetLocalizedString("graveyard.min_time"));
            }
            else
            {
                // Clearing CanPlayWithDeath hides the play choice, and spinning blocks zero-time
                // polling; both buttons stay locked until a result or a failure.
                model.CanPlayWithDeath = false;
                spinning               = true;
                tweener.TweenCanvasGroupAlphaTo(bewareMessage, 0, 0.25f);
                ChangeSpinAndCloseButtonsLock(true);
                // ReSharper disable InconsistentNaming
                var itemSpriteToNumber    = new Dictionary<Sprite, int>();
                for (var i = 0; i < itemSprites.Count; i++)
                {
                    itemSpriteToNumber.Add(itemSprites[i], i + 1);
                }

                // Filled per wheel by Insert3ItemsToWheelAtOnce and read by MyRest1Wheel once the
                // server replies.
                var wheelToNumberToItem   = new Dictionary<GameObject, Dictionary<int, GameObject>>();
                var wheelToFirstItem      = new Dictionary<GameObject, GameObject>();
                // ReSharper restore InconsistentNaming
                wheelsLayout.enabled     = true;
                Insert3ItemsToWheelAtOnce(wheel1);
                Insert3ItemsToWheelAtOnce(wheel2);
                Insert3ItemsToWheelAtOnce(wheel3);
                // Forces item positions to be computed now, because MyRest1Wheel reads their
                // localPosition.
                LayoutRebuilder.ForceRebuildLayoutImmediate(wheelsLayout.GetComponent<RectTransform>());
                wheelsLayout.enabled = false;

                // The URL is the main host plus the unescaped PlayWithDeathLink from the game
                // model.
                MainConvergence
                    .Ask<IXmlLoader>()
                    .FetchAsync(
                                MainConvergence.Ask<IMainHostNameProvider>().GetMainHostUrl()
                                + UnityWebRequest.UnEscapeURL(model.PlayWithDeathLink),
                                xDocument =>
                                {
                                    // Only an error attribute equal to "0" counts as success; a
                                    // missing document, root or attribute takes the failure
                                    // branch.
                                    var error = xDocument?.Root?.Attribute("error")?.Value;

                                    if (error == "0")
                                    {
                                        var combinationElement = xDocument.Root.Element("combination");
                                        // A missing money or time element yields -1, which leaves
                                        // that model value unchanged; a new time restarts only the
                                        // model countdown.
                                        var fee                = int.Parse(combinationElement?.Element("money")?.Value ?? "-1");
                                        if (fee != -1)
                                        {
                                            model.Fee = fee;
                                        }

                                        var secondsLeft        = int.Parse(combinationElement?.Element("time")?.Value  ?? "-1");
                                        if (secondsLeft != -1)
                                        {
                                            model.SecondsLeft = secondsLeft;
                                            TweenModelSeconds();
                                        }

                                        // A missing id falls back to a fixed default that goes
                                        // through the same range check.
                                        var combinationId = int.Parse(combinationElement?.Element("id")?.Value
                                                                      ?? "7");

                                        // An id outside 1..Count makes the wheels stop on random
                                        // items, redrawn until not all three match; the result
                                        // window still receives the original id.
                                        if (combinationId < 1 || combinationId > itemSprites.Count)
                                        {
                                            var randomItem1  = 0;
                                            var randomItem2  = 0;
                                            var randomItem3  = 0;
                                            for (; randomItem1 == randomItem2 && randomItem2 == randomItem3;)
                                            {
                                                randomItem1 = Mathf.RoundToInt(UnityEngine.Random
                                                                                  .Range(1,
                                                                                         itemSprites
                                                                                            .Count));
                                                randomItem2 = Mathf.RoundToInt(UnityEngine.Random
                                                                                  .Range(1,
                                                                                         itemSprites
                                                                                            .Count));
                                                randomItem3 = Mathf.RoundToInt(UnityEngine.Random
                                                                                  .Range(1,
                                                                                         itemSprites
                                                                                            .Count));
                                            }
                                            MyRest1Wheel(wheel1, randomItem1, wheel1SpinDelay);
                                            MyRest1Wheel(wheel2, randomItem2, wheel2SpinDelay);
                                            MyRest1Wheel(wheel3, randomItem3, wheel3SpinDelay);
                                        }
                                        else
                                        {
                                            MyRest1Wheel(wheel1, combinationId, wheel1SpinDelay);
                                            MyRest1Wheel(wheel2, combinationId, wheel2SpinDelay);
                                            MyRest1Wheel(wheel3, combinationId, wheel3SpinDelay);
                                        }

                                        // Waits for the slowest wheel: with delays 1, 2 and 3 and
                                        // a duration of 4, the window opens after 7.
                                        var mostDelay = Mathf.Max(wheel1SpinDelay, wheel2SpinDelay, wheel3SpinDelay)
                                                        + wheelSpinDuration;
                                        tweener.DelayedCall(mostDelay,
                                                            () =>
                                                                OpenResultsWindow((PlayWithDeathSpinCombinations)combinationId));
                                        return;

                                        // Moves the wheel by the y distance between the target
                                        // item and the first item, so the target lands where the
                                        // first item was. A first item at 0 and a target at -900
                                        // shift the wheel up by 900.
                                        void MyRest1Wheel(GameObject wheel, int itemNumber, float delay)
                                        {
                                            var itemGameObjectAsRest    = wheelToFirstItem[wheel];
                                            var itemGameObjectAtNumber  = wheelToNumberToItem[wheel][itemNumber];
                                            var destinationPosition     = itemGameObjectAtNumber.transform.localPosition.y - itemGameObjectAsRest.transform.localPosition.y;
                                            var wheelTransform          = wheel.transform;
                                            var currentPosition         = wheelTransform.localPosition;
                                            tweener.TweenTransformLocalPositionTo(  wheelTransform,
                                                                                    new Vector3(currentPosition.x,
                                                                                                currentPosition.y - destinationPosition,
                                                                                                currentPosition.z),
                                                                                    wheelSpinDuration,
                                                                                    delay);
                                        }
                                    }
                                    else
                                    {
                                        // Server errors other than "0" are shown as text if not
                                        // blank; the spin is then unlocked and the game state
                                        // checked.
                                        if (!string.IsNullOrWhiteSpace(error))
                                        {
                                            MainConvergence.Ask<IMessageDisplay>().ShowMessage(error);
                                        }

                                        EndFailedSpin();
                                        gameStateChangeChecker.CheckGameStateChange();
                                    }
                                },
                                error =>
                                {
                                    // A transport failure unlocks the spin and shows the
                                    // connection message, without a state check.
                                    EndFailedSpin();
                                    MainConvergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
                                });
                return;

                // Each wheel gets its own copy of the sprite list, sorted with a random comparer
                // so orders differ between wheels. The first instance ever created is the rest
                // reference, and the items of the last pass are indexed by item number as scroll
                // targets.
                void Insert3ItemsToWheelAtOnce(GameObject wheel)
                {
                    var itemsSequence = itemSprites.ToList();
                    itemsSequence.Sort((x, y) => UnityEngine.Random.Range(-1, 1));
                    var numberToItem = new Dictionary<int, GameObject>();
                    wheelToNumberToItem.Add(wheel, numberToItem);
                    var isFirstItemRecorded = false;
                    for (var cycle = 0; cycle < spinCycles + 1; cycle++)
                    {
                        foreach (var itemSprite in itemsSequence)
                        {
                            var newItemGameObject = Instantiate(itemPrefab, wheel.transform);
                            var bindings = newItemGameObject.GetComponent<PlayWithDeathItemBindings>();
                            bindings.Image.sprite = itemSprite;
                            bindings.Image.SetNativeSize();
                            if (!isFirstItemRecorded)
                            {
                                wheelToFirstItem.Add(wheel, newItemGameObject);
                                isFirstItemRecorded = true;
                            }
                            if (cycle == spinCycles)
                            {
                                numberToItem.Add(itemSpriteToNumber[itemSprite], newItemGameObject);
                            }
                        }
                    }
                }
            }
        }

        private void OpenResultsWindow(PlayWithDeathSpinCombinations combination)
        {
            var window = uiManager.OpenUiByPrefab(prefab);
            // ProcessSpinCombination runs only when the window invokes the callback passed to
            // Make.
            window.Make(combination, () => ProcessSpinCombination(combination));
        }

        private void ProcessSpinCombination(PlayWithDeathSpinCombinations combination)
        {
            // Checks the game state and restarts the displayed countdown from the model, which may
            // hold a new time from the server.
            if (isDestroyed)
            {
                return;
            }

            gameStateChangeChecker.CheckGameStateChange();
            TweenViewSeconds();

            // Only the listed combinations end the spin and return to regular content; any other
            // value leaves spinning set and the buttons locked.
            switch (combination)
            {
                case PlayWithDeathSpinCombinations.RarePrize:
                case PlayWithDeathSpinCombinations.MuchLoweredBuyoutPrice:
                case PlayWithDeathSpinCombinations.LoweredResurrectionTime:
                case PlayWithDeathSpinCombinations.MuchLoweredResurrectionTime:
                case PlayWithDeathSpinCombinations.LoweredBuyoutPrice:
                case PlayWithDeathSpinCombinations.Lose:
                    spinning = false;
                    GoRegularContent();
                    ChangeSpinAndCloseButtonsLock(false);
                    break;
            }
        }

        private void ChangeSpinAndCloseButtonsLock(bool locked)
        {
            closePlayButton.interactable = !locked;
            spinButton     .interactable = !locked;
        }

        private void EndFailedSpin()
        {
            if (isDestroyed)
            {
                return;
            }

            // Reruns the countdown check, because time may have reached zero while spinning
            // blocked the polling.
            spinning = false;
            ChangeSpinAndCloseButtonsLock(false);
            ProcessModelSecondsLeft();
        }

        private void ProcessFee()
        {
            // The fee goes in the first slot, and the other three are zero.
            feeMoneyView.UpdateFromValues(  model.Fee,
                                            0,
                                            0,
                                            0);
        }

        private void ProcessModelSecondsLeft()
        {
            // The minimum check comes first, so play is disabled even during a spin; polling
            // starts only when not spinning and time is at or below zero, replacing any earlier
            // poll.
            if (model.SecondsLeft < minimumSecondsToPlayWithDeath)
            {
                model.CanPlayWithDeath = false;
            }

            if (spinning || model.SecondsLeft > 0)
            {
                return;
            }

            if (checkStateCoroutine != null)
            {
                StopCoroutine(checkStateCoroutine);
            }

            checkStateCoroutine = CheckStateContinuously();
            StartCoroutine(checkStateCoroutine);
        }

        private IEnumerator CheckStateContinuously()
        {
            // Polls every three seconds until stopped by OnDestroy or replaced by a new poll.
            while (true)
            {
                gameStateChangeChecker.CheckGameStateChange();
                yield return new WaitForSeconds(3);
            }
        }

        private void Pay()
        {
            // The URL is the main host plus the unescaped BuyoutLink. Errors other than "0" or
            // blank are shown, and the game state is checked after every reply; a transport
            // failure only shows the connection message.
            MainConvergence
                .Ask<IXmlLoader>()
                .FetchAsync(
                            hostProvider.GetMainHostUrl() + Uri.UnescapeDataString(model.BuyoutLink),
                            (xDocument) =>
                            {
                                var error = xDocument?.Root?.Attribute("error")?.Value;
                                if (error != "0" && !string.IsNullOrWhiteSpace(error))
                                {
                                    MainConvergence.Ask<IMessageDisplay>()
                                                   .ShowMessage(error);
                                }

                                gameStateChangeChecker.CheckGameStateChange();
                            },
                            error => MainConvergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage());
        }


        private void GoPlayWithDeathContent()
        {
            // The outgoing group stops taking clicks at once, and the incoming one takes them only
            // after its fade completes, so neither is clickable mid-fade.
            regularContentRoot.blocksRaycasts = false;
            tweener.TweenCanvasGroupAlphaTo(regularContentRoot, 0, 0.25f);
            tweener.TweenCanvasGroupAlphaTo(playContentRoot,    1, 0.25f)
                   .OnComplete(() => playContentRoot.blocksRaycasts = true);
        }

        private void GoRegularContent()
        {
            // Mirrors GoPlayWithDeathContent: play content stops taking clicks at once, and
            // regular content takes them only after fading in.
            playContentRoot.blocksRaycasts = false;
            tweener.TweenCanvasGroupAlphaTo(playContentRoot,    0, 0.25f);
            tweener.TweenCanvasGroupAlphaTo(regularContentRoot, 1, 0.25f)
                   .OnComplete(() => regularContentRoot.blocksRaycasts = true);
        }
    }
}
