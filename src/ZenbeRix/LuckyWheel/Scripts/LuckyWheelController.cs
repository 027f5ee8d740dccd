/*
 * Drives the lucky wheel window. Start requests the wheel data under a global preloader, then
 * loads the background and button pictures; once every picture request has reported back, the view
 * is built and shown. The view has one rotated sector per entry, win borders, bound buttons and
 * money-bar groups. A button click blocks all buttons and requests a roll for that button's type.
 * The sector group is then tweened so the winning sector lands between the win borders, and a drop
 * alert opens with the prize. Textures loaded along the way are collected so they can be destroyed
 * when the LuckyWheels game state goes away.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using ZenbeRix.Common.Universal;
using Shortcuts = ZenbeRix.Common.Universal.Shortcuts;
using ZenbeRix.DropAlert.Scripts;
using ZenbeRix.MoneyItem.Scripts;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Item = Prividex.Code.Common.Data.Item;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Tweener = Prividex.Code.Modules.Tweener.Abstractions;

namespace ZenbeRix.LuckyWheel.Scripts
{
    public class LuckyWheelController : MonoBehaviour, ICloseCallUiResponder
    {
        [SerializeField]
        private LuckyWheelBindings _bindings;

        private LuckyWheelDataRoot _model;
        private LuckyWheelRollDataRoot _rollModel;

        private List<LuckyWheelButtonController> _buttons = new List<LuckyWheelButtonController>();

        private int _sectorAngle;

        private int _imgLoadCountStart = 0;
        private int _imgLoadDoneCount = 0;

        private bool _allButtonsBlocked = false;

        private readonly List<Texture> _loadedTextures = new List<Texture>();

        private void Start()
        {
            // Registered here so every collected texture is destroyed when the LuckyWheels state
            // ends.
            Shortcuts.GameStateChangeNotifier.AddStateGoneListener(GameStates.LuckyWheels, OnWindowClosed);

            Shortcuts.GlobalPreloader.LoadBegin();
            // The failure callback only ends the preloader, so on a failed data request the wheel
            // is never built.
            LoadingUtils.Get<LuckyWheelDataRoot>("xml/lucky_wheels_xml.php?v=3&mode=data", OnLuckyWheelDataLoaded, _ => Shortcuts.GlobalPreloader.LoadEnd());
        }

        public void RespondToCloseCall()
        {
            // An error in the exit response is shown as a message; otherwise the state checker
            // decides whether the game state changes.
            LoadingUtils.SendExit<ErrorRoot>(data =>
            {
                if (data.HasError)
                    Shortcuts.MessageDisplay.ShowMessage(data.Error);
                else
                    Shortcuts.GameStateChangeChecker.CheckGameStateChange();
            });
        }

        private void OnWindowClosed()
        {
            // Covers the background, the button pictures and the art money icons added in
            // UpdateView.
            _loadedTextures.ForEach(Destroy);
        }

        #region Загрузка
        private void OnLuckyWheelDataLoaded(LuckyWheelDataRoot data)
        {
            _model = data;

            // The counters are reset so a second data response starts a fresh tally instead of
            // adding to the old one.
            _imgLoadCountStart = 0;
            _imgLoadDoneCount = 0;

            // Counted before the request starts; success and failure both count as done, so a
            // failed picture still lets the window open, but only successful textures are kept for
            // destruction.
            _imgLoadCountStart++;
            LoadingUtils.LoadTextureDataFromStaticHost(_bindings.MainBackground, _model.BackgroundPic, texture =>
            {
                _imgLoadDoneCount++;
                _loadedTextures.Add(texture);
                OnImagesLoaded();
            }, _ =>
            {
                _imgLoadDoneCount++;
                OnImagesLoaded();
            });

            // Button pictures are paired with _bindings.Buttons by index, so the bindings need at
            // least as many buttons as the data lists.
            for (int i = 0; i < data.Buttons.List.Count; i++)
            {
                _imgLoadCountStart++;
                LoadingUtils.LoadTextureDataFromStaticHost(_bindings.Buttons[i].Background, data.Buttons.List[i].Pic, texture =>
                {
                    _imgLoadDoneCount++;
                    _loadedTextures.Add(texture);
                    OnImagesLoaded();
                }, _ =>
                {
                    _imgLoadDoneCount++;
                    OnImagesLoaded();
                });
            }
        }

        private void OnImagesLoaded()
        {
            // Returns until every started picture request has reported; only the last one builds
            // the view.
            if (_imgLoadDoneCount != _imgLoadCountStart)
                return;

            Shortcuts.GlobalPreloader.LoadEnd();

            UpdateView();

            // Unit scale is applied only after UpdateView has filled the view.
            _bindings.CommonContainer.localScale = new Vector3(1f, 1f, 1f);
        }
        #endregion
        #region Визуализация
        private void UpdateView()
        {
            _bindings.TitleLabel.text = _model.Title;
            _bindings.DescriptionLabel.text = _model.Description;

            // Integer division, so 8 sectors give 45 degrees and 7 sectors give 51.
            _sectorAngle = 360 / _model.Sectors.List.Count;
            
            // Sorts sectors by ascending Id. This sorted order sets each sector's position on the
            // wheel and is also the order RotateWheel searches, so both steps must use the same
            // list.
            _model.Sectors.List.Sort((LuckyWheelSector x, LuckyWheelSector y) =>
            {
                if (x.Id > y.Id) return 1;
                if (y.Id > x.Id) return -1;
                return 0;
            });

            for (int i = 0; i < _model.Sectors.List.Count; i++)
            {
                var sectorItem = Instantiate(_bindings.SectorItem, _bindings.SectorGroup);
                // Sector i is rotated by -i * sectorAngle around the group; the negative Z angle
                // places the sectors clockwise.
                sectorItem.transform.localRotation = Quaternion.Euler(0f, 0f, -1f * _sectorAngle * i);
                // i % 2 alternates between the first two sector sprites.
                sectorItem.UpdateView(_model.Sectors.List[i], i % 2, _sectorAngle);
            }

            // The borders sit half a sector on either side of -270 degrees; with 60-degree sectors
            // they land at -300 and -240.
            _bindings.WinBorderUp.localRotation = Quaternion.Euler(0f, 0f, -270f - _sectorAngle / 2);
            _bindings.WinBorderDown.localRotation = Quaternion.Euler(0f, 0f, -270f + _sectorAngle / 2);

            // Handlers are attached once per build; the same bindings index already received this
            // button's picture.
            for (int i = 0; i < _model.Buttons.List.Count; i++)
            {
                var button = _bindings.Buttons[i];
                button.Model = _model.Buttons.List[i];
                button.OnClick += OnButtonClick;
                button.OnMoveIn += OnButtonMoveIn;
                button.OnMoveOut += OnButtonMoveOut;
                _buttons.Add(button);
            }

            // Several buttons of one type just set the same flag again.
            foreach (var button in _buttons)
            {
                if (button.ButtonType == LuckyWheelButtonType.Gold)
                    _bindings.MoneyBar.ShowCoinGroup = true;
                else if (button.ButtonType == LuckyWheelButtonType.Crystal)
                    _bindings.MoneyBar.ShowPremiumGroup = true;
                else if (button.ButtonType == LuckyWheelButtonType.Teeth)
                    _bindings.MoneyBar.ShowTeethGroup = true;
                else if (button.ButtonType == LuckyWheelButtonType.Art)
                {
                    _bindings.MoneyBar.ShowArticuleGroup = true;

                    // An art money item is created only when both the art title and picture are
                    // set. Its icon is enabled once the texture arrives, and this load is not
                    // counted toward the preloader.
                    if (!string.IsNullOrEmpty(button.Model.ArtTitle) && !string.IsNullOrEmpty(button.Model.ArtPic))
                    {
                        var artMoneyGroup = Instantiate(_bindings.ArtMoneyItem, _bindings.MoneyBarContent);
                        LoadingUtils.LoadTextureDataFromStaticHost(artMoneyGroup.Art, $"files/{button.Model.ArtPic}", texture =>
                        {
                            _loadedTextures.Add(texture);
                            artMoneyGroup.Art.enabled = true;
                        });
                        artMoneyGroup.Label.text = button.Model.ArtCount.ToString();
                    }
                }
            }
        }
        #endregion
        #region Взаимодействия с пользователем
        private void OnButtonClick(LuckyWheelButtonController button)
        {
            // Ignores clicks while a roll is pending or the wheel is still turning.
            if (_allButtonsBlocked)
                return;

            _allButtonsBlocked = true;
            _buttons.ForEach(b => b.SetActive(false));

            // The button's numeric Type is sent as buttontype; the answer goes straight to
            // RotateWheel.
            LoadingUtils.Get<LuckyWheelRollDataRoot>($"xml/lucky_wheels_xml.php?v=3&mode=roll&buttontype={button.Model.Type}", RotateWheel);
        }

        private void RotateWheel(LuckyWheelRollDataRoot data)
        {
            _rollModel = data;

            // "0" means success; any other error text is shown, and the buttons are unblocked
            // without spinning.
            if (_rollModel.Error != "0")
            {
                Shortcuts.MessageDisplay.ShowMessage(_rollModel.Error);
                _allButtonsBlocked = false;
                _buttons.ForEach(b => b.SetActive(true));
                return;
            }

            // The player model is refreshed as soon as a roll succeeds, before the spin animation.
            Shortcuts.CurrentPlayerModelUpdater.UpdateCurrentPlayerModel();

            // This is a 1-based position in the sorted sector list; if no sector Id matches the
            // result, it stays at the first sector.
            int prizeSectorID = 1;
            for (int i = 0; i < _model.Sectors.List.Count; i++)
            {
                if (_model.Sectors.List[i].Id == _rollModel.Result.Sector.Res)
                {
                    prizeSectorID = i + 1;
                    break;
                }
            }

            // Puts the winner's centre at -270 degrees, between the win borders. Example: with 6
            // sectors of 60 degrees and a winner at position 3, -(360 - 180) - 270 - 30 = -480.
            int rollAngle = -1 * (360 - prizeSectorID * _sectorAngle) - 270 - _sectorAngle / 2;
            // OnRotateFinished runs once the 3-second InOutCubic tween completes.
            Shortcuts.Tweener.TweenTransformRotateTo(_bindings.SectorGroup, new Vector3(0f, 0f, rollAngle), 3f, 0f, TweenerEasing.InOutCubic, OnRotateFinished);
        }

        private void OnRotateFinished()
        {
            var prizeItems = new List<IFullItemData>();
            if (_rollModel.Result.Prize.Art != null)
                _rollModel.Result.Prize.Art.Item.ForEach(i => prizeItems.Add(i));

            int gold = 0;
            decimal prem = 0;
            int teeth = 0;

            var items = new List<(MoneyType, string)>();
            // The null-conditional checks leave a count at zero when its money element is missing.
            if (_rollModel.Result.Prize.Money?.Coins != null)
                gold = _rollModel.Result.Prize.Money.Coins.Count;
            if (_rollModel.Result.Prize.Money?.Real != null)
                prem = _rollModel.Result.Prize.Money.Real.Count;
            if (_rollModel.Result.Prize.Money?.Teeth != null)
                teeth = _rollModel.Result.Prize.Money.Teeth.Count;

            if (gold > 0)
            {
                // Splits the gold into base-100 parts: 12345 gives 1, 23 and 45, while 10005 gives
                // only a Gold1 "1" and a Gold3 "5" because zero parts are skipped.
                int gold1 = gold / 10000;
                int gold2 = (gold - gold1 * 10000) / 100;
                int gold3 = gold - (gold1 * 10000) - (gold2 * 100);

                if (gold1 > 0)
                    items.Add((MoneyType.Gold1, gold1.ToString()));
                if (gold2 > 0)
                    items.Add((MoneyType.Gold2, gold2.ToString()));
                if (gold3 > 0)
                    items.Add((MoneyType.Gold3, gold3.ToString()));
            }

            if (teeth > 0)
            {
                // Uses the same base-100 split as gold: 20301 gives Teeth1 "2", Teeth2 "3" and
                // Teeth3 "1".
                int teeth1 = teeth / 10000;
                int teeth2 = (teeth - teeth1 * 10000) / 100;
                int teeth3 = teeth - (teeth1 * 10000) - (teeth2 * 100);

                if (teeth1 > 0)
                    items.Add((MoneyType.Teeth1, teeth1.ToString()));
                if (teeth2 > 0)
                    items.Add((MoneyType.Teeth2, teeth2.ToString()));
                if (teeth3 > 0)
                    items.Add((MoneyType.Teeth3, teeth3.ToString()));
            }

            // Premium money is shown as a single entry, with the decimal as text.
            if (prem > 0)
                items.Add((MoneyType.Prem1, prem.ToString()));

            var dropAlert = Shortcuts.UIManager.OpenArbitraryUi(Uis.DropAlertWindow).GetComponent<IDropAlertWindow>();
            dropAlert.SetTitles(Shortcuts.Localization.GetLocalizedString("Slots.you_won"));
            dropAlert.SetItems(Shortcuts.ItemModelsFactory.ProduceModelsByItemsDatas(prizeItems));
            dropAlert.SetMoney(items);
            dropAlert.SetAcceptButton(null, Shortcuts.Localization.GetLocalizedString("buttons.ok"));

            // Buttons are unblocked as soon as the alert is opened, not when it is closed.
            _allButtonsBlocked = false;
            _buttons.ForEach(b => b.SetActive(true));
        }

        private void OnButtonMoveIn(LuckyWheelButtonController button)
        {
            // Hover is ignored during a roll and for a button that reports itself as blocked.
            if (_allButtonsBlocked || button.Blocked)
                return;

            foreach (var b in _buttons)
            {
                // Only the hovered button stays active; all the others are switched off.
                b.SetActive(b == button);
            }
        }

        private void OnButtonMoveOut(LuckyWheelButtonController button)
        {
            if (_allButtonsBlocked || button.Blocked)
                return;

            foreach (var b in _buttons)
            {
                // Leaving a button reactivates every button.
                b.SetActive(true);
            }
        }
        #endregion
    }
}
