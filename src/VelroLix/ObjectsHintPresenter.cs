/*
 * Shows a hint that follows the mouse for the object type held in `_model`. Three subscriptions
 * share that stream. onModelChange loads the icon and sizes the label at once. onShowHide runs
 * after the value has stayed unchanged for `_delayBeforeHintShows` and fades the view in or out.
 * onShowHideImmediate switches the view at once, skipping the delay, but only while `_hotPhase` is
 * set by a fade-in.
 */
using System;
using DG.Tweening;
using Prividex.Code.Common.Interfaces.GameModel;
using TMPro;
using VelroLix.XmlModels.Location.Objects;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Type = VelroLix.XmlModels.Location.Objects.Type;

namespace VelroLix
{
	public class ObjectsHintPresenter : MonoBehaviour
	{
		[SerializeField] private float _delayBeforeHintShows = 1f;

		[SerializeField, Tooltip("В течение какого периода времени хинт будет открываться без задержки")]
		private float _delayBeforeHintHides = 0.5f;

		[SerializeField] private float fadeInFadeOutTime = 0.5f;

		[SerializeField] private RectTransform _background;
		[SerializeField] private Image _image;
		[SerializeField] private TextMeshProUGUI _text;
		[SerializeField] private RectTransform _textRect;

		[SerializeField] private GifTexturesManager _gifTexturesManager;
		[SerializeField] private PngTexturesManager _pgnTexturesManager;

		[SerializeField] private StringValue _httpHost;
		[SerializeField] private ObjectTypeReactiveStatefulValue _model;
		[SerializeField] private GameObject _view;
		[SerializeField] private CanvasGroup _alphaGroup;
		[SerializeField] private XmlNodeValue _onlyLoc;
		[SerializeField] private ConvergenceConnectorValue _convergence;

		/// <summary>
		/// Set true when a fade-in starts and false when a fade-out starts.
		/// </summary>
		private bool _hotPhase;
		/// <summary>
		/// Current opacity. It is the tween's starting point and is copied into `_alphaGroup` on
		/// each update.
		/// </summary>
		private float _alpha;

		private Sequence _tweenCt;
		private IDisposable _spriteCt;
		private IDisposable _mouseFollowCt;

		private void Start()
		{
			_model.ReactiveValue.Subscribe(onModelChange).AddTo(this);
			_model.ReactiveValue.Throttle(TimeSpan.FromSeconds(_delayBeforeHintShows))
				.Subscribe(onShowHide).AddTo(this);
			_model.ReactiveValue.Subscribe(onShowHideImmediate).AddTo(this);
		}

		private void OnDestroy()
		{
			killTweenCt();
			_spriteCt?.Dispose();
			_spriteCt = null;
			_mouseFollowCt?.Dispose();
			_mouseFollowCt = null;
		}

		private void onModelChange(Type type)
		{
			if (type is null)
			{
				_spriteCt?.Dispose();
				_spriteCt = null;
			}
			else
			{
				IGameModel gameModel = _convergence.Value.Ask<IGameModelProvider>().GetGameModel();
				string filesLink = gameModel.FilesLink;
				string iconUrl = filesLink + type.IconUrl;

				// The URL is the files link followed by the icon path, so it is empty only when
				// both parts are empty.
				if (string.IsNullOrEmpty(iconUrl)) return;

				// The last four characters decide the loader. A URL that is not .png but contains
				// .gif is loaded as a gif; any other URL leaves the image clear.
				if (iconUrl.Substring(iconUrl.Length - 4) == ".png")
				{
					_spriteCt?.Dispose();
					// A clear colour hides the old sprite until the new one arrives.
					_image.color = Color.clear;
					_spriteCt = _pgnTexturesManager.GetSprite(iconUrl)
						.Where(sprite => sprite != null)
						.Subscribe(sprite =>
							{
								_image.sprite = sprite;
								_image.color = Color.white;
							},
							e => _image.sprite = null
						);
				}
				else
				{
					_spriteCt?.Dispose();
					_image.color = Color.clear;
					if (iconUrl.Contains(".gif"))
						_spriteCt = _gifTexturesManager
							.GetGif(iconUrl, FilterMode.Bilinear, TextureWrapMode.Clamp).Where(gif => gif is not null)
							.Subscribe(gif =>
								{
									// Only the first frame of the gif is shown.
									_image.sprite = gif.Sprites[0];
									_image.color = Color.white;
								},
								e => _image.sprite = null
							);
				}


				string text = type.Title;
				Vector2 rect = _text.GetPreferredValues(text);

				// Width is the text width plus 66, at least 76, rounded up. For example, text 120
				// wide gives 186, and text 5 wide gives 76.
				_background.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
					Mathf.CeilToInt(Mathf.Clamp(66 + rect.x, 76, int.MaxValue)));
				_textRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.x);
				_text.text = text;
			}
		}

		private void onShowHide(Type type)
		{
			if (type is null)
			{
				killTweenCt();
				_tweenCt = DOTween.Sequence();

				// Duration scales with how far there is to fade. With `_alpha` at 0.6 and a fade
				// time of 0.5, the fade-out takes 0.3 s, and on completion the view is hidden.
				_tweenCt.Append(DOTween
					.To(() => _alpha, value => _alpha = value, 0, _alpha * fadeInFadeOutTime)
					.OnStart(() => _hotPhase = false)
					.OnComplete(() =>
					{
						deinitializeView();
						killTweenCt();
					})
					.OnUpdate(onAlphaUpdate)
				);
			}
			else
			{
				killTweenCt();
				_tweenCt = DOTween.Sequence();

				// Fading in from 0.4 with a fade time of 0.5 takes 0.3 s. The view is shown when
				// the tween starts.
				_tweenCt.Append(DOTween
					.To(() => _alpha, value => _alpha = value, 1, (1 - _alpha) * fadeInFadeOutTime)
					.OnStart(() =>
					{
						initializeView();
						_hotPhase = true;
					})
					.OnComplete(killTweenCt)
					.OnUpdate(onAlphaUpdate)
				);
			}
		}

		private void onShowHideImmediate(Type type)
		{
			// Outside the hot phase, showing waits for the throttled path.
			if (!_hotPhase) return;

			if (type is null)
				deinitializeView();
			else
				initializeView();
		}

		private void deinitializeView()
		{
			_mouseFollowCt?.Dispose();
			_mouseFollowCt = null;
			_view.SetActive(false);
		}

		private void initializeView()
		{
			setAtRightPosition();
			_view.SetActive(true);
			_mouseFollowCt?.Dispose();
			// Repositions the view every frame until the subscription is disposed in
			// deinitializeView or OnDestroy.
			_mouseFollowCt = Observable.EveryUpdate().Subscribe(_ => setAtRightPosition());
		}

		private void setAtRightPosition()
		{
			// The view sits one unit along the mouse ray, then 1000 units along the camera's
			// forward axis.
			Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1000));
			_view.transform.position = ray.GetPoint(1) + Camera.main.transform.forward * 1000;
		}

		private void onAlphaUpdate()
		{
			_alphaGroup.alpha = _alpha;
		}

		private void killTweenCt()
		{
			_tweenCt?.Kill();
			_tweenCt = null;
		}
	}
}
