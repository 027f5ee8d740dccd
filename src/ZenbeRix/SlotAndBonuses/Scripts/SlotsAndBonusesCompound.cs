/*
 * Runs a three-tab slot-machine window: a slot tab, a combinations tab and a daily bonus tab. Each
 * tab's data is fetched from the sibling SlotsAndBonusesDataProvider on first activation and then
 * rendered into pooled or instantiated child objects. For the slot tab, slot data fills the
 * jackpot, free-spin and roll-button views, and chip textures are loaded into slotImgSprites
 * before the three reels are seeded. A roll click sends a spin request, and its result animates
 * the reels, reloads slot data and announces any prize. Closing sends an exit signal and, on
 * success, releases textures, child objects and pool registrations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenbeRix.DropAlert.Scripts;
using ZenbeRix.MoneyItem.Scripts;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using Prividex.Code.Common.Interfaces.UI.Frame;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.SlotAndBonuses.Scripts
{
    public class SlotsAndBonusesCompound : com.rensavik.Unity.Converged.ConvergedMonoBehaviour, ICloseCallUiResponder
    {
        /// <summary>
        /// Selects the tab opened first; Start loads data directly only for Slot and activates the
        /// tab for DailyBonus, while Combo gets no case there.
        /// </summary>
        internal enum Tabs
        {
            Slot = 0,
            Combo,
            DailyBonus
        }
        
        /// <summary>
        /// Read once in Start, so it has to be set before Start runs to take effect.
        /// </summary>
        internal Tabs StarterTab = Tabs.Slot;
        internal string EnterToBuildingLinc;
        /// <summary>
        /// RespondToCloseCall reads the "ExitLnk" entry, so that key must be present before a close
        /// call, or the Dictionary indexer throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, string> Vars { get; set; }
        private SlotsAndBonusesBindings bindings;
        private IRawLocalizationDataProvider localizations;
        private SlotsAndBonusesDataProvider dataProvider;
        private IMessageDisplay messageDisplay;
        private com.rensavik.Unity.Pool.Abstractions.IPool pool;
        private IItemModelsFactory itemsModelsFactory;
        // The drop alert is a window of the UI manager's, opened anew for each prize.
        private IDropAlertWindow dropAlertWindow => Convergence.Ask<IUiManager>().OpenArbitraryUi(Uis.DropAlertWindow).GetComponent<IDropAlertWindow>();
        private ITweener tweener;
        private ICharacterInfoLauncher characterInfoResponder;
        /// <summary>
        /// Each flag is set by its matching On...DataLoaded callback, and OnTabActivation loads a
        /// tab only while its flag is false; slot data is refreshed later by the timers and after
        /// each spin, not by tab switches.
        /// </summary>
        private bool isSlotsDataLoaded = false;
        private bool isComboDataLoaded = false;
        private bool isBonusDataLoaded = false;
        /// <summary>
        /// Chip sprites keyed by chip Id, filled by dataProvider.LoadTextureData; reels pick random
        /// keys with Random.Range(1, Count), whose integer form excludes the upper bound, so with 5
        /// sprites it returns 1 to 4, and those must be keys here.
        /// </summary>
        private Dictionary<int, Sprite> slotImgSprites = new Dictionary<int, Sprite>();
        /// <summary>
        /// Pooled reel image objects in layout order, one list per reel; UpdateSpin keeps the last
        /// entry, the currently shown result, as the start of the next spin.
        /// </summary>
        private List<GameObject> spin1ImgList = new List<GameObject>();
        private List<GameObject> spin2ImgList = new List<GameObject>();
        private List<GameObject> spin3ImgList = new List<GameObject>();
        /// <summary>
        /// Roll buttons come from the pool and go back to it on reload, while combo and bonus items
        /// are instantiated and destroyed.
        /// </summary>
        private List<GameObject> rollButtons = new List<GameObject>();
        private List<GameObject> comboItems = new List<GameObject>();
        private List<GameObject> bonusItems = new List<GameObject>();
        /// <summary>
        /// Pool keys for the reel image and roll button prefabs; registered in Start and
        /// UpdateSlotView, unregistered on a successful close.
        /// </summary>
        private const string spinImageId = "spinImageId";
        private const string rollButtonId = "rollButton";
        
        #region UnityMethods

        /// <summary>
        /// Resolves services through Convergence and reads the bindings and data provider from this
        /// same GameObject, so both components must sit beside this one.
        /// </summary>
        private void Start() 
        {
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            pool = Convergence.Ask<com.rensavik.Unity.Pool.Abstractions.IPool>();
            itemsModelsFactory = Convergence.Ask<IItemModelsFactory>();
            tweener = Convergence.Ask<ITweener>();
            characterInfoResponder = Convergence.Ask<ICharacterInfoLauncher>();
            bindings = GetComponent<SlotsAndBonusesBindings>();
            dataProvider = GetComponent<SlotsAndBonusesDataProvider>();
            
            // Registration is guarded because the pool may already know these keys, for example
            // from another open instance.
            if (!pool.IsPrefabTypeRegistered(rollButtonId)) 
                pool.RegisterPrefabType(rollButtonId, bindings.ButtonItem);
            if (!pool.IsPrefabTypeRegistered(spinImageId)) 
                pool.RegisterPrefabType(spinImageId, bindings.SpinImage);

            // Subscribes OnTabActivation before any tab is activated below, so the daily bonus
            // activation can trigger its load.
            UpdateMainView();
            switch (StarterTab) 
            {
                case Tabs.Slot: dataProvider.LoadSlotData(OnSlotDataLoaded); break;
                case Tabs.DailyBonus: bindings.DailyBonusTab.Activate(true); break;
            }
        }

        #endregion

        #region InterfaceImplementation ICloseCallUiResponder

        /// <summary>
        /// Asks the server to leave; the window is torn down only when the reply's error attribute
        /// is "0", and any other value is shown as a message while the window stays open.
        /// </summary>
        public void RespondToCloseCall()
        {
            this.Trace("Slots and Bonuses: Try To Close Building");
            dataProvider.SendExitSignal(Vars["ExitLnk"], data =>
            {
                if(data.Attribute("error").Value != "0")
                    messageDisplay.ShowMessage(data.Attribute("error").Value);
                else
                {
                    this.Trace("Slots and Bonuses: Try To Close Success");
                    // Unity's overloaded == reports a destroyed object as null, and the reply can
                    // arrive after this component was destroyed.
                    if (this == null) return;
                    
                    // A zero x scale hides the window while leaving it active.
                    gameObject.GetComponent<RectTransform>().localScale = new Vector3(0, 1, 1);
                    // Stops the jackpot poller and the free-spin countdown so they cannot reload
                    // data into a closed window.
                    StopAllCoroutines();

                    // Each loaded texture goes back to the provider before its sprite is
                    // destroyed.
                    foreach (var tex in slotImgSprites) 
                    {
                        dataProvider.ReturnTexture(tex.Value.texture);
                        Destroy(tex.Value);
                    }
                    
                    slotImgSprites.Clear();
                    rollButtons.ForEach(Destroy);
                    rollButtons.Clear();
                    comboItems.ForEach(Destroy);
                    comboItems.Clear();
                    bonusItems.ForEach(Destroy);
                    bonusItems.Clear();
                    spin1ImgList.ForEach(Destroy);
                    spin1ImgList.Clear();
                    spin2ImgList.ForEach(Destroy);
                    spin2ImgList.Clear();
                    spin3ImgList.ForEach(Destroy);
                    spin3ImgList.Clear();

                    // Unregistered only after the pooled objects above have been destroyed.
                    if (pool.IsPrefabTypeRegistered(spinImageId))
                        pool.UnregisterPrefabType(spinImageId);
                    
                    if (pool.IsPrefabTypeRegistered(rollButtonId))
                        pool.UnregisterPrefabType(rollButtonId);

                    Convergence.Ask<IGameStateChangeChecker>().CheckGameStateChange();
                }
            });
        }

        #endregion
        
        #region DataLoadComplete

        /// <summary>
        /// Reached from the initial load, from the countdown reaching zero and after each spin's
        /// animation.
        /// </summary>
        private void OnSlotDataLoaded(SlotsAndBonusesXmlStructures.SlotData data) 
        {
            if (this == null || gameObject == null) return;
            
            this.Trace("SLOTS: OnSlotDataLoaded");
            isSlotsDataLoaded = true;
            
            UpdateSlotView(data);
            // Sprites are empty on the first load, so the roll buttons stay dimmed and the
            // container stays unscaled until every chip texture is loaded and the reels are
            // seeded; on later loads the textures exist and the container is shown at once. If
            // data has no chips, UpdateSpinView returns without calling back.
            if (slotImgSprites.Count == 0) 
            {
                rollButtons.ForEach(b => b.GetComponent<Button>().interactable = false);
                rollButtons.ForEach(b => b.GetComponent<CanvasGroup>().alpha = 0.5f);
                
                UpdateSpinView(data, () => 
                {
                    rollButtons.ForEach(b => b.GetComponent<Button>().interactable = true);
                    rollButtons.ForEach(b => b.GetComponent<CanvasGroup>().alpha = 1);
                    bindings.CommonContainer.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                });
            }
            else 
            {
                bindings.CommonContainer.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            }
        }

        /// <summary>
        /// Marks combo data loaded so OnTabActivation does not fetch it again, renders it and
        /// scales the shared container back to full size.
        /// </summary>
        private void OnComboDataLoaded(SlotsAndBonusesXmlStructures.CombinationsData data) 
        {
            if (this == null || gameObject == null) return;
            
            this.Trace("Slots and Bonuses: OnComboDataLoaded");
            isComboDataLoaded = true;
            
            UpdateComboView(data);
            bindings.CommonContainer.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        }

        /// <summary>
        /// Same sequence as the combo callback, for the daily bonus data.
        /// </summary>
        private void OnBonusDataLoaded(SlotsAndBonusesXmlStructures.DailyBonusData data) 
        {
            if (this == null || gameObject == null) return;
            
            this.Trace("Slots and Bonuses: OnBonusDataLoaded");
            isBonusDataLoaded = true;
            
            UpdateBonusView(data);
            bindings.CommonContainer.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        }

        #endregion

        #region ViewPopulation

        /// <summary>
        /// Called once from Start; calling it again would subscribe OnTabActivation a second time.
        /// </summary>
        private void UpdateMainView() 
        {
            bindings.Tabs.OnTabActivation += OnTabActivation;
            bindings.SlotTabLabel.text = localizations.GetLocalizedString("Slots.tab_slots");
            bindings.ComboTabLabel.text = localizations.GetLocalizedString("Slots.tab_combo");
            bindings.DailyBonusTabLabel.text = localizations.GetLocalizedString("Slots.tab_daybonus");
        }

        private void UpdateSlotView(SlotsAndBonusesXmlStructures.SlotData data) 
        {
            this.Trace("SLOTS: Update SlotView Started (data.Jackpot = " + data.Jackpot + ")");
            // Jackpot arrives in hundredths, so 12345 is shown as 123.45 in the current culture's
            // number format.
            bindings.JackpotValue.text = (data.Jackpot / 100d).ToString();
            // Starts a new poller on every call; the callers that reload through OnSlotDataLoaded
            // call StopAllCoroutines first, and the poller's own reload does not return here.
            StartCoroutine(TimerJackpotUpdater());

            if (data.OldJackpot > 0) 
            {
                bindings.LastJackpotLabel.text = localizations.GetLocalizedString("Slots.previous_jackpot");
                bindings.LastJackpotValue.text = (data.OldJackpot / 100d).ToString();
                // OldDate is Unix seconds, converted to local time and shown as day.month.year
                // with no zero padding.
                DateTime date = DateTimeOffset.FromUnixTimeSeconds(data.OldDate).LocalDateTime;
                bindings.LastJackpotWinnerLabel.text = localizations.GetLocalizedString("Slots.previous_jackpot_nick") + ":";
                bindings.LastJackpotWinnerNick.text = data.OldJackpotNick;
                bindings.LastJackpotWinnerDate.text = date.Day + "." + date.Month + "." + date.Year;
                
                this.Trace("SLOTS: Try set onClick Listener");
                // Clears earlier listeners so repeated loads do not stack character-info handlers
                // on the nick button.
                bindings.LastJackpotWinnerNick.GetComponent<Button>().onClick.RemoveAllListeners();
                bindings.LastJackpotWinnerNick.GetComponent<Button>().onClick.AddListener(() => characterInfoResponder.LaunchCharacterInfo(data.OldJackpotUid));
                this.Trace("SLOTS: onClick Listener Setted");
                bindings.LastJackpotGroup.SetActive(true);
            } 
            else bindings.LastJackpotGroup.SetActive(false);

            // Local copy captured by the countdown coroutine, which decrements it each second.
            long timeLeft = data.TimeToFree;
            this.Trace("SLOTS: Try Set BonusAvailability Responders");
            // Every registered responder learns whether at least one free spin is available.
            Convergence.AskAll<IBonusAvailabilityChangeResponder>().ForEach(responder => responder.RespondToBonusAvailabilityChange(data.FreeCount > 0));
            this.Trace("SLOTS: BonusAvailability Responders Setted");
            if (data.FreeCount > 0) 
            {
                bindings.FreeSpinsLabel.text = localizations.GetLocalizedString("Slots.count_free_try") + data.FreeCount.ToString();
            } 
            else 
            {
                bindings.FreeSpinsLabel.text = localizations.GetLocalizedString("Slots.next_free_try") + Convergence.Ask<ILocalizationService>().LocalizeTimeSpanNonAbbreviated(timeLeft);
                StartCoroutine(TimerTextAnimationViewUpdater());
            }
            
            // Buttons are returned to the pool and rebuilt from data.Buttons on each load.
            rollButtons.ForEach(b => pool.CollectGameObjectToPool(b));
            rollButtons.Clear();
            if (data != null && data.Buttons != null && (data.Buttons.Button != null)) 
            {
                // Registers the key again if it is missing when buttons are rebuilt.
                if (!pool.IsPrefabTypeRegistered(rollButtonId)) 
                    pool.RegisterPrefabType(rollButtonId, bindings.ButtonItem);
                
                foreach (SlotsAndBonusesXmlStructures.Button buttonData in data.Buttons.Button) 
                {
                    GameObject button = pool.TakeFromPool(rollButtonId, bindings.ButtonsGroup.transform);
                    
                    button.GetComponent<SlotRollButtonCompound>().Data = buttonData;
                    button.GetComponent<SlotRollButtonCompound>().OnClick = OnRollButtonClicked;
                    rollButtons.Add(button);
                }
            }

            // Set only while empty, so the win or loss text written after a spin survives the
            // reload that follows it.
            if(string.IsNullOrEmpty(bindings.DescriptionTextLabel.text))
                bindings.DescriptionTextLabel.text = localizations.GetLocalizedString("Slots.slots_description1");
            
            // Every 20 seconds refreshes only the jackpot text; it runs until StopAllCoroutines is
            // called.
            IEnumerator TimerJackpotUpdater() 
            {
                while (true) 
                {
                    yield return new WaitForSeconds(20);
                    dataProvider.LoadSlotData(d => bindings.JackpotValue.text = (d.Jackpot / 100d).ToString());
                }
            }

            // Counts timeLeft down once per second, relabelling each time; a start value of 0 or
            // less skips the loop and reloads at once.
            IEnumerator TimerTextAnimationViewUpdater() 
            {
                while (timeLeft > 0) 
                {
                    yield return new WaitForSeconds(1);
                    bindings.FreeSpinsLabel.text = localizations.GetLocalizedString("Slots.next_free_try") + Convergence.Ask<ILocalizationService>().LocalizeTimeSpanNonAbbreviated(--timeLeft);
                }
                
                if (timeLeft <= 0) 
                {
                    // Also stops the jackpot poller, since the reload starts a fresh one through
                    // UpdateSlotView.
                    StopAllCoroutines();
                    dataProvider.LoadSlotData(OnSlotDataLoaded);
                }
            }
        }

        /// <summary>
        /// Requests a texture for every chip and counts completions in the captured loaderCounter;
        /// once the count reaches the chip total, each reel gets one random sprite and the callback
        /// runs.
        /// </summary>
        private void UpdateSpinView(SlotsAndBonusesXmlStructures.SlotData data, Action callback) 
        {
            if (this == null || gameObject == null || data == null) return;
            this.Trace("SLOTS: Update SpinView Started");

            int loaderCounter = 0;
            if (data.Chips == null) return;
            
            foreach (SlotsAndBonusesXmlStructures.Chip chip in data.Chips.Chip)
            {
                dataProvider.LoadTextureData(slotImgSprites, chip.Id, chip.Pic, () => 
                {
                    if (this == null) return;
                    
                    loaderCounter++;
                    if (loaderCounter >= data.Chips.Chip.Count) 
                    {
                        AddImgToSpin(bindings.Spin1Content, slotImgSprites[UnityEngine.Random.Range(1, slotImgSprites.Count)], spin1ImgList);
                        AddImgToSpin(bindings.Spin2Content, slotImgSprites[UnityEngine.Random.Range(1, slotImgSprites.Count)], spin2ImgList);
                        AddImgToSpin(bindings.Spin3Content, slotImgSprites[UnityEngine.Random.Range(1, slotImgSprites.Count)], spin3ImgList);
                        callback?.Invoke();
                    }
                });
            }
        }
        
        /// <summary>
        /// Takes a pooled image parented under the reel content, assigns the sprite, activates it
        /// and appends it so the list matches the layout order.
        /// </summary>
        private void AddImgToSpin(GameObject spinContent, Sprite sprite, List<GameObject> list) 
        {
            GameObject newItem = pool.TakeFromPool(spinImageId, spinContent.transform);
            newItem.GetComponent<Image>().sprite = sprite;
            newItem.SetActive(true);
            list.Add(newItem);
        }
        
        #endregion
        
        #region InteractionClicks

        private void OnRollButtonClicked(SlotsAndBonusesXmlStructures.Button btn) 
        {
            // Buttons are disabled at once, before the server answers, so only one spin request is
            // pending at a time. They are re-enabled after a successful spin animation
            // finishes, or when the server answers with an error.
            dataProvider.RollSpin(btn.Mult, OnRollResultsGet);
            rollButtons.ForEach(b => b.GetComponent<Button>().interactable = false);
            rollButtons.ForEach(b => b.GetComponent<CanvasGroup>().alpha = 0.5f);
        }

        /// <summary>
        /// The reels start 0, 0.25 and 0.5 seconds apart with the same 2-second tween, so only the
        /// third, which ends last, carries the callback; the result needs at least three chips
        /// whose ids are keys in slotImgSprites.
        /// </summary>
        private void RollSpins(SlotsAndBonusesXmlStructures.SpinResultData data, Action callback) 
        {
            UpdateSpin(bindings.Spin1Content, slotImgSprites[data.Result.Combo.Chip[0].Id], spin1ImgList, 0f);
            UpdateSpin(bindings.Spin2Content, slotImgSprites[data.Result.Combo.Chip[1].Id], spin2ImgList, 0.25f);
            UpdateSpin(bindings.Spin3Content, slotImgSprites[data.Result.Combo.Chip[2].Id], spin3ImgList, 0.5f, callback);
        }

        /// <summary>
        /// Rebuilds a reel as the previous result, 12 random fillers and the target sprite, 14
        /// images in all, then tweens the content linearly over 2 seconds after the given delay.
        /// </summary>
        private void UpdateSpin(GameObject spinContent, Sprite targetSprite, List<GameObject> list, float delay, System.Action OnComplete = null) 
        {
            // Keeps only the last entry, the image now showing; destroyed entries are dropped
            // without being pooled.
            while (list.Count > 1) 
            {
                if (list[0] != null) {
                    pool.CollectGameObjectToPool(list[0]);
                }
                list.RemoveAt(0);
            }
            
            for (int i = 0; i < 12; i++)
                AddImgToSpin(spinContent, slotImgSprites[UnityEngine.Random.Range(1, slotImgSprites.Count)], list);

            AddImgToSpin(spinContent, targetSprite, list);
            // Forces the layout so the content height already counts the 14 images when the
            // positions below are read.
            LayoutRebuilder.ForceRebuildLayoutImmediate(spinContent.GetComponent<RectTransform>());
            
            Transform content = spinContent.transform;
            // Start y is minus one image height plus spacing and end y is minus the content
            // height; with 100-unit images, 10 spacing and no padding, that is -110 to -1530.
            content.localPosition = new Vector3(content.localPosition.x, -(bindings.SpinImage.GetComponent<RectTransform>().rect.height + spinContent.GetComponent<MyVerticalLayoutGroup>().spacing), content.localPosition.z);
            tweener.TweenTransformLocalPositionTo(content, new Vector3(content.localPosition.x, -spinContent.GetComponent<RectTransform>().rect.height, content.localPosition.z), 2f, delay, TweenerEasing.Linear, OnComplete);
        }

        /// <summary>
        /// Error "0" means success; any other value is shown and the buttons disabled by
        /// OnRollButtonClicked are re-enabled at once.
        /// </summary>
        private void OnRollResultsGet(SlotsAndBonusesXmlStructures.SpinResultData data) 
        {
            if (data.Error != "0") 
            {
                messageDisplay.ShowMessage(data.Error);
                rollButtons.ForEach(b => b.GetComponent<Button>().interactable = true);
                rollButtons.ForEach(b => b.GetComponent<CanvasGroup>().alpha = 1);
            }
            else {
                RollSpins(data, () => 
                {
                    rollButtons.ForEach(b => b.GetComponent<Button>().interactable = true);
                    rollButtons.ForEach(b => b.GetComponent<CanvasGroup>().alpha = 1);
                    bindings.JackpotValue.text = (data.Jackpot / 100d).ToString();
                    // Stops the poller and any countdown before reloading, so UpdateSlotView
                    // starts exactly one fresh poller.
                    StopAllCoroutines();
                    dataProvider.LoadSlotData(OnSlotDataLoaded);
                    Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                    
                    // A jackpot prize is announced on its own as real gold in hundredths;
                    // otherwise items and money are collected, each list staying null when that
                    // prize part is absent.
                    if (data.Result.Prize.Jackpot != null || data.Result.Prize.Art != null || data.Result.Prize.Money != null) 
                    {
                        List<IItemModel> items = null;
                        List<(MoneyType, string)> money = null;
                        
                        if(data.Result.Prize.Jackpot != null)
                        {
                            dropAlertWindow.Show(localizations.GetLocalizedString("Slots.you_get_jackpot"), null, new List<(MoneyType, string)>{(MoneyType.RealGold, (data.Result.Prize.Jackpot.Count / 100.0).ToString())}, null, localizations.GetLocalizedString("buttons.ok"));
                        }
                        else
                        {                            
                            if (data.Result.Prize.Art != null) 
                            {
                                List<IFullItemData> itemsDatas = new List<IFullItemData>();
                                // Each prize item is typed as FullItemData before being handed to
                                // the models factory.
                                foreach (FullItemData itemData in data.Result.Prize.Art.Item) { itemsDatas.Add(itemData); }
                                items = itemsModelsFactory.ProduceModelsByItemsDatas(itemsDatas);
                            }

                            if (data.Result.Prize.Money != null) 
                            {
                                money = new List<(MoneyType, string)>();
                                
                                // Game gold is scaled down by 10000 and real gold by 100 before
                                // being shown.
                                if (data.Result.Prize.Money.Money != null) 
                                    money.Add((MoneyType.GameGold, (data.Result.Prize.Money.Money.Count / 10000).ToString()));
                                if (data.Result.Prize.Money.MoneyReal != null) 
                                    money.Add((MoneyType.RealGold, (data.Result.Prize.Money.MoneyReal.Count / 100).ToString()));
                            }
                            
                            dropAlertWindow.Show(localizations.GetLocalizedString("Slots.you_won"), items, money, null, localizations.GetLocalizedString("buttons.ok"));
                        }

                        // Green text after a win and red after a loss; because UpdateSlotView
                        // writes the description only when empty, this text and its colour stay
                        // until the next spin.
                        bindings.DescriptionTextLabel.text = localizations.GetLocalizedString("Slots.slots_description2");
                        bindings.DescriptionTextLabel.color = new Color32(7, 95, 16, 255);
                    }
                    else 
                    {
                        bindings.DescriptionTextLabel.text = localizations.GetLocalizedString("Slots.slots_description3");
                        bindings.DescriptionTextLabel.color = new Color32(166, 14, 37, 255);
                    }
                });
            }
        }

        /// <summary>
        /// Destroys the previous combo items and instantiates one per entry; these are not pooled.
        /// </summary>
        private void UpdateComboView(SlotsAndBonusesXmlStructures.CombinationsData data) 
        {
            this.Trace("Slots and Bonuses: UpdateComboView");
            
            bindings.ComboDescriptionText.text = data.Description;

            comboItems.ForEach(Destroy);
            comboItems.Clear();
            foreach (var comboData in data.Combos.Combo) 
            {
                GameObject comboItem = Instantiate(bindings.ComboItem, bindings.ComboContent.transform);
                comboItem.GetComponent<SlotCombinationItemCompound>().Data = comboData;
                comboItems.Add(comboItem);
            }
        }

        /// <summary>
        /// The first description is hidden when its text is empty; day items are rebuilt from
        /// scratch, each told the current day number.
        /// </summary>
        private void UpdateBonusView(SlotsAndBonusesXmlStructures.DailyBonusData data) 
        {
            this.Trace("Slots and Bonuses: UpdateBonusView");
            
            bindings.BonusTitleText.text = data.Title;
            bindings.BonusDescription1Text.text = data.Text;
            bindings.BonusDescription1Text.gameObject.SetActive(!string.IsNullOrEmpty(data.Text));
            bindings.BonusDescription2Text.text = data.Bottom;
            
            bonusItems.ForEach(Destroy);
            bonusItems.Clear();
            foreach (var dayData in data.Days.Day) 
            {
                GameObject dayItem = Instantiate(bindings.BonusItem, bindings.BonusContent.transform);
                dayItem.GetComponent<SlotDailyBonusItemCompound>().CurrentDayNum = data.Days.CurrentDay;
                dayItem.GetComponent<SlotDailyBonusItemCompound>().Data = dayData;
                bonusItems.Add(dayItem);
            }
        }
        
        #endregion
        
        #region EventResponses

        /// <summary>
        /// Tabs are matched by reference against the bindings; each tab's data is fetched only
        /// until its loaded flag is set, and any other tab is ignored.
        /// </summary>
        private void OnTabActivation(Tab tab) 
        {
            if (tab == bindings.SlotTab) 
            {
                this.Trace("Slots and Bonuses: Activate SlotTab");
                if (!isSlotsDataLoaded) dataProvider.LoadSlotData(OnSlotDataLoaded);
            } 
            else if (tab == bindings.ComboTab) 
            {
                this.Trace("Slots and Bonuses: Activate ComboTab");
                if (!isComboDataLoaded) dataProvider.LoadComboData(OnComboDataLoaded);
            } 
            else if (tab == bindings.DailyBonusTab) 
            {
                this.Trace("Slots and Bonuses: Activate DailyBonusTab");
                if (!isBonusDataLoaded) dataProvider.LoadDailyBonusData(OnBonusDataLoaded);
            }
        }
        
        #endregion
    }
}
