/*
 * Drives one temporary-effect panel: SetModel stores the item, sets the remaining seconds, sizes
 * the shadow overlay and formats the hint text, then loads the background and foreground icons
 * asynchronously. Start subscribes a repeating one-second timer. Each tick shows or hides the hint
 * from the hover flags, subtracts the wall-clock seconds that have passed, redraws the shadow and
 * hint when the whole-second count drops, and raises OnExpire when time runs out. Ticks read
 * _itemModel and _itemDataCopy, so SetModel has to run before hovering or counting begins. A
 * matching trash event raises OnExpire as well, so the owner removes the panel the same way in
 * both cases.
 */
using System;
using System.Text;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.ItemTrashingSystem;
using Prividex.Code.Common.Interfaces.UI.ItemWorks;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using SolroNex;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.TempEffects
{
    public class TempEffectItemCompound :
        ConvergedMonoBehaviour,
        IItemTrashingResponder
    {
        /// <summary>
        /// Full height of the shadow overlay. The shadow covers this height times the fraction of
        /// the lifetime already used.
        /// </summary>
        [SerializeField]
        private float _imageHeight = 29f;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private Image _imageBg;
        [SerializeField]
        private HintCompound _hint;
        [SerializeField]
        private RectTransform _shadow;
        [SerializeField]
        private GameObject _dropButtonGo;

        /// <summary>
        /// Reused by formatTime and cleared after each call, so it never carries text from one call
        /// into the next.
        /// </summary>
        private StringBuilder _sb = new();

        private float _timeLeft;
        
        private IItemModel _itemModel;
        /// <summary>
        /// Snapshot from GetFullDataCopy. The tick reads its Flags to decide whether the drop
        /// button is shown.
        /// </summary>
        private IFullItemData _itemDataCopy;

        public event Action<TempEffectItemCompound> OnExpire;

        private string _expireText;

        /// <summary>
        /// Last whole-second value shown to the user. The shadow and hint are refreshed only when
        /// the ceiling of _timeLeft falls below it.
        /// </summary>
        private long _expire;

        /// <summary>
        /// Tracks whether this panel opened the shared hint, so Hide runs once on leaving instead
        /// of on every tick.
        /// </summary>
        private bool _myHintShowed;

        private CompositeDisposable timerDisposables;
        
        private void Start()
        {
            // Seeds the baseline here so the first tick measures elapsed time from subscription.
            lastTime = (uint) DateTime.Now.Get1970Seconds();
            timerDisposables = new CompositeDisposable();
            // Repeat re-subscribes the one-shot timer after each firing, which gives one tick
            // roughly every second until timerDisposables is disposed.
            Observable
                .Repeat(Observable.Timer(TimeSpan.FromSeconds(1.0)))
                .Subscribe(TimerTicked)
                .AddTo(timerDisposables);
        }
        private uint lastTime;
        private uint currentTime;
        private uint deltaTime;

        private bool _isOverImage;
        private bool _isOverTrash;
        
        private void TimerTicked(long a)
        {
            // A destroyed Unity object compares equal to null while the subscription still runs,
            // so the first tick after destruction disposes the timer.
            if (this == null)
            {
                timerDisposables?.Dispose();
                return;
            }
            
            // The hint is re-shown on every hovered tick, so the countdown text inside it stays
            // current.
            if (_isOverTrash || _isOverImage)
            {
                _hint.Show(_itemModel.Title, _itemModel.BodyText ?? "",
                    _expireText);
                // The drop button appears only when the DropAction flag is set and the NotDropable
                // flag is clear.
                _dropButtonGo.SetActive((_itemDataCopy.Flags & ItemFlags.DropAction) != 0 &&
                                        (_itemDataCopy.Flags & ItemFlags.NotDropable) == 0);
                _myHintShowed = true;
            }
            else
            {
                if (_myHintShowed)
                {
                    _hint.Hide();
                    if (_dropButtonGo != null) 
                        _dropButtonGo.SetActive(false);
                    _myHintShowed = false;
                }
            }

            // This early return also means OnExpire fires only on the tick that brings the time to
            // zero. An item set with zero ExpirySeconds never raises it from here.
            if (_timeLeft <= 0) 
                return;
            
            // Wall-clock seconds are used instead of counting ticks, so late ticks still subtract
            // the real gap. For example, lastTime 100 and currentTime 103 take 3 from _timeLeft.
            currentTime = (uint)DateTime.Now.Get1970Seconds();
            deltaTime = currentTime - lastTime;
            
            // If the clock went backwards, the unsigned delta would wrap, so exactly one second is
            // taken instead.
            if (currentTime >= lastTime)
                _timeLeft -= (float) deltaTime;
            else
                _timeLeft--;
                    
            lastTime = currentTime;

            if (_timeLeft < 0)
                _timeLeft = 0;

            // Example: with _expire 60, a 3-second gap leaves ceiling 57, which is less than 60.
            // With Lifetime 120 the shadow becomes 29 × (1 − 57/120) ≈ 15.2. A Lifetime of 0 keeps
            // the height at 0 and avoids dividing by zero.
            if (Mathf.CeilToInt(_timeLeft) < _expire)
            {
                _expire = Mathf.CeilToInt(_timeLeft);
                _shadow.SetSizeWithCurrentAnchors(
                    RectTransform.Axis.Vertical,
                    _itemModel.Lifetime > 0
                        ? _imageHeight * (1 - _expire / (float) _itemModel.Lifetime)
                        : 0);
                updateHint();
            }

            if (_timeLeft <= 0)
                OnExpire?.Invoke(this);
        }

        /// <summary>
        /// Can be called again on an existing panel. That resets _timeLeft and _expire to the new
        /// ExpirySeconds and starts both icon downloads again.
        /// </summary>
        internal void SetModel(string iconsPath, IItemModel item)
        {
            _itemModel = item;
            _itemDataCopy = item.GetFullDataCopy();
            
            _expire = _itemModel.ExpirySeconds;
            
            // An Image with no sprite is made transparent until its download arrives. On a
            // repeated call the sprite is already set, so the old icon stays visible meanwhile.
            if (_image.sprite == null)
                _image.color = Color.clear;
            
            if (_imageBg.sprite == null)
                _imageBg.color = Color.clear;

            _timeLeft =
                item.ExpirySeconds;
                _shadow.SetSizeWithCurrentAnchors(
                RectTransform.Axis.Vertical,
                item.Lifetime > 0
                    ? _imageHeight * (1 - item.ExpirySeconds / (float) item.Lifetime)
                    : 0);
            updateHint();

            ITextureProvider textureProvider = Convergence.Ask<ITextureProvider>();
            textureProvider.GetRemoteTextureAsync(
                iconsPath + item.PathToBackgroundFile,
                texture =>
                {
                    // The download can finish after the panel is destroyed, so the callback
                    // returns early instead of touching the dead Image.
                    if (this == null || gameObject == null) return;
                    _imageBg.color = Color.white;
                    _imageBg.sprite = texture.ToSprite();
                });
            
            textureProvider.GetRemoteTextureAsync(
                iconsPath + item.PathToForegroundFile,
                texture =>
                {
                    if (this == null || gameObject == null) return;
                    _image.color = Color.white;
                    _image.sprite = texture.ToSprite();
                });
            
        }
        /// <summary>
        /// Matches by Id and reuses OnExpire, so the owning list removes this panel; amountChange
        /// is not read.
        /// </summary>
        public void HandleItemTrashing(IItemModel itemModel, int amountChange)
        {
            if (itemModel.Id == _itemModel.Id)
            {
                OnExpire?.Invoke(this);
            }
        }

        public void OnDropButtonClicked()
        {
            // Opens the trashing dialog in Drop mode for this panel's item.
            Convergence.Ask<IItemTrashingSystem>().Show(_itemModel, ItemTrashingModes.Drop);
        }


        
        
        /// <summary>
        /// Formats _expire, the whole-second value, rather than the fractional _timeLeft.
        /// </summary>
        private void updateHint() => _expireText = formatTime(_expire);

        /// <summary>
        /// The hover handlers only set flags. The hint reacts on the next timer tick, so it can
        /// appear up to about a second later.
        /// </summary>
        public void MouseOverImage()
        {
            _isOverImage = true;
        }

        public void MouseExitImage()
        {
            _isOverImage = false;
        }

        public void MouseOverTrash()
        {
            _isOverTrash = true;
        }

        public void MouseExitTrash()
        {
            _isOverTrash = false;
        }

        /// <summary>
        /// Splits seconds into units using 365-day years and prints the largest non-zero unit
        /// together with the next smaller one. For example, 3725 gives hours 1, minutes 2 and
        /// seconds 5, and takes the hours branch. Values under 60 produce only the bold tags with
        /// nothing between them.
        /// </summary>
        private string formatTime(long time)
        {
            long seconds = time % 60;
            long minutes = time / 60 % 60;
            long hours = time / 60 / 60 % 24;
            long days = time / 60 / 60 / 24 % 365;
            long years = time / 60 / 60 / 24 / 365;

            IRawLocalizationDataProvider localizer = Convergence.Ask<IRawLocalizationDataProvider>();

            _sb.Append("<b>");
            if (years > 0)
            {
                // The years branch pairs years with the day remainder and skips hours.
                _sb.Append($"<color=\"red\">{years}</color> {localizer.GetLocalizedString("rssNews.year")} <color=\"red\">{days}</color> {localizer.GetLocalizedString("timeEndings.d")}");
            }
            else if (days > 0)
            {
                _sb.Append($"<color=\"red\">{days}</color> {localizer.GetLocalizedString("timeEndings.d")} <color=\"red\">{hours}</color> {localizer.GetLocalizedString("timeEndings.h")}");
            }
            else if (hours > 0)
            {
                _sb.Append($"<color=\"red\">{hours}</color> {localizer.GetLocalizedString("timeEndings.h")} <color=\"red\">{minutes}</color> {localizer.GetLocalizedString("timeEndings.m")}");
            }
            else if (minutes > 0)
            {
                _sb.Append($"<color=\"red\">{minutes}</color> {localizer.GetLocalizedString("timeEndings.m")} <color=\"red\">{seconds}</color> {localizer.GetLocalizedString("timeEndings.s")}");
            }
            _sb.Append("</b>");
            
            var result = _sb.ToString();

            _sb.Clear();

            return result;
        }
    }
}
