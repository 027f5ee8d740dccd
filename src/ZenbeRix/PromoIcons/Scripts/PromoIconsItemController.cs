using System;
using System.Linq;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.SimpleHint.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZenbeRix.Common.Universal;
using ZenbeRix.NewbiePack.Scripts;

namespace ZenbeRix.PromoIcons.Scripts {
  /// <summary>
  /// One promo icon: its picture, level and time left (counted down each second), its description in a hint. A
  /// click opens the newbie pack's window, or its link: a page where the link names a target, else the server's
  /// action. When its time runs out, or its pack is bought, it asks for a reload.
  /// </summary>
  public class PromoIconsItemController : MonoBehaviour {
    [SerializeField] private Image _icon;
    [SerializeField] private Button _button;
    [SerializeField] private TextMeshProUGUI _timeLabel;
    [SerializeField] private TextMeshProUGUI _levelLabel;
    [SerializeField] private AbstractSimpleHintInvoker _hint;

    public Action OnAskToUpdate;
    public Action<bool> OnAskToBlock;

    private PromoItem _model;
    private long _timeLeft;
    private Coroutine _timer;

    private void Awake() {
      _button.onClick.AddListener(OnClick);
    }

    // The window sets its icons while it is hidden, then shows them: the time counts down while the icon shows.
    private void OnEnable() {
      StartTimer();
    }

    public void SetModel(PromoItem model) {
      _model = model;
      _hint.Text = model.Description;
      _levelLabel.text = model.Level == 0 ? string.Empty : model.Level.ToString();
      _timeLeft = model.Time;
      ShowTimeLeft();
      StartTimer();
      Shortcuts.TexturesFactory.GetRemoteTextureAsync(new Prividex.Code.Abstractions.TexturesFactory.RunData {
        Url = model.ImageUrl,
        TextureHandler = texture => {
          if (this == null || _model != model) return;
          _icon.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1);
        }
      });
    }

    private void StartTimer() {
      if (_timer != null) {
        StopCoroutine(_timer);
        _timer = null;
      }
      // An icon without time (the newbie pack's) stays until the server drops it.
      if (_timeLeft > 0 && isActiveAndEnabled) {
        _timer = StartCoroutine(CoroutineUtils.CreateTimer(DecreaseTime));
      }
    }

    private void DecreaseTime() {
      _timeLeft--;
      ShowTimeLeft();
      if (_timeLeft <= 0) {
        StopCoroutine(_timer);
        _timer = null;
        OnAskToUpdate?.Invoke();
      }
    }

    private void ShowTimeLeft() {
      _timeLabel.text = _timeLeft > 0 ? Shortcuts.LocalizationService.LocalizeTimeSpanAbbreviated(TimeSpan.FromSeconds(_timeLeft)) : string.Empty;
    }

    private void OnClick() {
      if (_model.TypeWindow == "newbiepack") {
        var window = Shortcuts.UIManager.OpenArbitraryUi(Uis.BuyNewbiePackageWindow).GetComponent<INewbiePackWindow>();
        window.Set(_model.Text, _model.Arts?.List?.Select(art => (art.Id, art.Count)).ToList() ?? new System.Collections.Generic.List<(long, int)>(),
          _model.Cost?.Count ?? 0, _model.Action?.Url);
        window.OnBought += () => OnAskToUpdate?.Invoke();
        OnAskToBlock?.Invoke(true);
        Shortcuts.UIManager.OnUiClose += OnWindowClosed;
      } else if (_model.Url != null && !string.IsNullOrEmpty(_model.Url.Text)) {
        if (_model.Url.Target != null) {
          Application.OpenURL(_model.Url.Text);
        } else {
          LoadingUtils.Get<ErrorRoot>(_model.Url.Text, data => {
            if (data.HasError) Shortcuts.MessageDisplay.ShowMessage(data.Error);
          }, Shortcuts.MessageDisplay.ShowMessage);
        }
      }
    }

    private void OnWindowClosed(Uis ui) {
      if (ui != Uis.BuyNewbiePackageWindow) return;
      Shortcuts.UIManager.OnUiClose -= OnWindowClosed;
      OnAskToBlock?.Invoke(false);
    }
  }
}
