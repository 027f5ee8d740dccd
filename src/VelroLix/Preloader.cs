/*
 * Drives a full-screen loading overlay. Show turns the views on, makes the art opaque and the
 * black screen black, and waits until the caller's start condition first holds. It then follows
 * two shared counters of started and finished graphics loads and tweens the scrollbar size toward
 * their ratio. When the ratio reaches 1, or no load starts within the waiting interval, it
 * publishes the current location name and calls Hide, which fades the black screen out, tears down
 * every subscription and reports diagnostics. HideImmediately does the same teardown without the
 * fade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.Analytics.Abstractions;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace VelroLix
{
    public class Preloader : MonoBehaviour
    {
        /// <summary>
        /// _fadeTime is the length of the black-screen fade in Hide. _waitingInterval is both the
        /// delay before finishing when no load has started and the length of each progress tween.
        /// </summary>
        [SerializeField] float _fadeTime = 0.33f, _waitingInterval = 2f;

        [SerializeField] GameObject _view;
        [SerializeField] GameObject _dynamicView;
        [SerializeField] Image _blackScreen;
        [SerializeField] Image _background, _winterEffects;

        [SerializeField] Image _defaultArt, _winterArt, _halloweenArt;
        [SerializeField] Image _progressBarHead;
        [SerializeField] Scrollbar _scrollBarSlider;

        [SerializeField] Vector2IntReactiveStatefulValue _screenResolution;
        [SerializeField] RectValue _mapArea;

        /// <summary>
        /// Shared counters whose ratio, finished over started, drives the progress bar; a change in
        /// either one re-runs processRatio.
        /// </summary>
        [SerializeField] IntReactiveStatefulValue _numberOfGraphicsLoadingsStarted = default;
        [SerializeField] IntReactiveStatefulValue _numberOfGraphicsLoadingsFinished = default;

        [SerializeField] XmlNodeValue _onlyLoc = default;

        [SerializeField] MyStopwatchValue _loadingTimeDiagnosticsStopwatch = default;

        [SerializeField] ConvergenceConnectorValue _convergence = default;

        [SerializeField] BoolReactiveStatefulValue _preloaderIsShowing = default;

        /// <summary>
        /// _connected gates the art and the progress head on every frame;
        /// _locationsFirstLoadedAnalitics makes the first-load analytics step go out once.
        /// </summary>
        [SerializeField] BoolValue _connected = default;
        [SerializeField] BoolValue _locationsFirstLoadedAnalitics = default;

        [SerializeField] StringReactiveStatefulValue _locationNameValue;
        [SerializeField] IntValue _currentLocation;

        [SerializeField] NewLocationGraphValue _locationGraph;
        bool _sliderIsBlinking;

        /// <summary>
        /// Subscription handles are kept null while inactive, so the null checks prevent double
        /// subscribing; teardown disposes them and sets them back to null.
        /// </summary>
        IDisposable _ct2, _ct3, _startedCT, _finishedCT, _checkingFinishingWithoutAnyLoadingsCT, _screenResolutionCT, _updateCt;
        TweenerCore<float, float, FloatOptions> _tweenCT;

        /// <summary>
        /// Subscribes to resolution changes unless Show already has. Hide disposes this
        /// subscription, so Show subscribes again the next time the preloader is shown.
        /// </summary>
        void Start()
        {
            if (_screenResolutionCT == null)
            {
                _screenResolutionCT = _screenResolution.ReactiveValue.Subscribe(val => initializeBgSizes(val));
            }
        }

        public void Show(Func<bool> whenToStart)
        {
            if (_dynamicView.activeSelf) return;

            if (_screenResolutionCT == null)
            {
                _screenResolutionCT = _screenResolution.ReactiveValue.Subscribe(val => initializeBgSizes(val));
            }

            // The style is read once here and captured by the per-frame lambda below, so it stays
            // fixed until the next Show after a Hide.
            IGameModel gameModel = _convergence.Value.Ask<IGameModelProvider>().GetGameModel();
            PreloaderStyle style = (PreloaderStyle)gameModel.PreloaderStyle.ToInt32();

            _view.SetActive(true);
            _dynamicView.SetActive(true);

            _progressBarHead.enabled = false;
            _defaultArt.enabled = false;
            _halloweenArt.enabled = false;
            _winterArt.enabled = false;
            _winterEffects.enabled = false;

            if (_updateCt == null)
            {
                // On every frame while connected, this shows the progress head and only the art
                // that matches the style; winter also turns on the effects layer. While
                // disconnected, all of them are hidden.
                _updateCt = Observable.EveryUpdate().Subscribe((_) =>
                {
                    _progressBarHead.enabled = _connected.Value;
                    _defaultArt.enabled = _connected.Value ? style == PreloaderStyle.Default : false;
                    _halloweenArt.enabled = _connected.Value ? style == PreloaderStyle.Halloween : false;
                    _winterArt.enabled = _connected.Value ? style == PreloaderStyle.Winter: false;
                    _winterEffects.enabled = _connected.Value ? style == PreloaderStyle.Winter: false;
                });
            }

            _sliderIsBlinking = true;
            setAlphas(_everythingElseSetters, Color.white);
            setAlphas(_blackScreenSetter, Color.black);
            _scrollBarSlider.size = 0f;

            if (_ct3 == null)
            {
                // Polls whenToStart every frame and takes only its first true result. The loading
                // counters are watched only from then on, so progress cannot advance before the
                // caller is ready.
                _ct3 = Observable.EveryUpdate().Where(_ => whenToStart()).Take(1).Subscribe((___) =>
                {
                    Debug.Log("whenToStart!");
                    _ct3?.Dispose();
                    _ct3 = null;

                    if (_startedCT == null)
                    {
                        _startedCT = _numberOfGraphicsLoadingsStarted.ReactiveValue.Subscribe(
                            (newStarted) =>
                            {
                                processRatio(newStarted, _numberOfGraphicsLoadingsFinished.Value);
                            }
                        );
                    }

                    if (_finishedCT == null)
                    {
                        _finishedCT = _numberOfGraphicsLoadingsFinished.ReactiveValue.Subscribe(
                            (newFinished) =>
                            {
                                processRatio(_numberOfGraphicsLoadingsStarted.Value, newFinished);
                            }
                        );
                    }
                });
            }

            _preloaderIsShowing.Publish(true);
        }

        void initializeBgSizes(Vector2Int resolution)
        {
            // Sizes the background to whole texture tiles, one more than fit into the resolution
            // on each axis, using integer division. Example: 1920 wide with a 512-pixel texture
            // gives 1920 / 512 = 3, plus 1, times 512 = 2048; an exact 1024 still gives 1536.
            Texture2D tex = _background.sprite.texture;

            int width = tex.width;
            int height = tex.height;

            if (_background != null && _blackScreen != null && _winterEffects != null)
            {
                _background.GetComponent<RectTransform>().sizeDelta = new Vector2((Mathf.CeilToInt(resolution.x) / width + 1) * width, (Mathf.CeilToInt(resolution.y) / height + 1) * height);
                _blackScreen.GetComponent<RectTransform>().sizeDelta = _background.GetComponent<RectTransform>().sizeDelta;
                _winterEffects.GetComponent<RectTransform>().sizeDelta = _background.GetComponent<RectTransform>().sizeDelta;
            }
        }

        void processRatio(int started, int finished)
        {
            // Any change in either counter cancels a pending no-loadings timer, so the timer fires
            // only if nothing arrives for the whole interval.
            _checkingFinishingWithoutAnyLoadingsCT?.Dispose();
            _checkingFinishingWithoutAnyLoadingsCT = null;

            // If no load has started and nothing changes for _waitingInterval, stop watching the
            // counters, fill the bar to 1 over half a second and hide.
            if (started == 0)
            {
                _checkingFinishingWithoutAnyLoadingsCT = Observable.Timer(TimeSpan.FromSeconds(_waitingInterval)).Take(1).Subscribe(_ =>
                {
                    _startedCT?.Dispose();
                    _startedCT = null;
                    _finishedCT?.Dispose();
                    _finishedCT = null;

                    if (_tweenCT == null)
                    {
                        _tweenCT = DOTween.To(() => _scrollBarSlider.size, value => _scrollBarSlider.size = value, 1f, 0.5f).SetEase(Ease.InOutQuart).OnComplete(() =>
                            {
                                _tweenCT?.Kill(false);
                                _tweenCT = null;
                                _locationNameValue.Publish(_locationGraph.Value.GetLocationName(_currentLocation.Value));
                                Hide();
                            });
                    }
                });
            }
            else
            {
                // Example: 3 of 4 loads finished gives 0.75. The bar only moves forward; a ratio
                // at or below the current size, as when new loads raise started, leaves it
                // unchanged.
                float newRatio = started == 0 ? 0f : (float)finished / (float)started;

                if (newRatio > _scrollBarSlider.size)
                {
                    _tweenCT?.Kill(false);
                    // The previous tween is killed without completing, so its OnComplete never
                    // runs and only the newest target can finish the preloader.
                    _tweenCT = DOTween.To(() => _scrollBarSlider.size, value => _scrollBarSlider.size = value, newRatio, _waitingInterval).SetEase(Ease.InOutQuart).OnComplete(() =>
                    {
                        // Tweens to an intermediate target end here; only one that reaches a ratio
                        // of 1 or more stops the counters and hides.
                        if (newRatio < 1f)
                        {
                            return;
                        }

                        if (_tweenCT != null)
                        {
                            _tweenCT.Kill(false);
                            _tweenCT = null;
                        }

                        _startedCT?.Dispose();
                        _startedCT = null;
                        _finishedCT?.Dispose();
                        _finishedCT = null;

                        _locationNameValue.Publish(_locationGraph.Value.GetLocationName(_currentLocation.Value));
                        Hide();
                    });
                }
            }
        }

        /// <summary>
        /// Each access builds a new array of setters; the grouping lets setAlphas and tweenAlphas
        /// treat the black screen apart from the other images.
        /// </summary>
        Action<Color>[] _blackScreenSetter
        {
            get => new Action<Color>[]
            {
                c => _blackScreen.color = c
            };
        }
        Action<Color>[] _everythingElseSetters
        {
            get => new Action<Color>[]
            {
                c => _defaultArt.color = c,
                c => _halloweenArt.color = c,
                c => _winterArt.color = c,
                c => _winterEffects.color = c,
                c => _background.color = c,
                c => _progressBarHead.color = c
            };
        }

        /// <summary>
        /// Tears everything down at once, with no fade, no callback, no false published to
        /// _preloaderIsShowing and no analytics. Returns early if the view is already inactive.
        /// </summary>
        public void HideImmediately()
        {
            Debug.Log("HideImmediately 1");
            if (!_view.activeSelf)
                return;
            Debug.Log("HideImmediately 2");
            setAlphas(_everythingElseSetters, Color.clear);
            setAlphas(_blackScreenSetter, Color.clear);
            // Killing without completion keeps the progress tween's OnComplete from calling Hide
            // later.
            _tweenCT?.Kill(false);
            _tweenCT = null;
            _progressBarHead.enabled = false;

            _view.SetActive(false);
            _dynamicView.SetActive(false);

            _ct2?.Dispose();
            _ct2 = null;
            _ct3?.Dispose();
            _ct3 = null;
            _checkingFinishingWithoutAnyLoadingsCT?.Dispose();
            _checkingFinishingWithoutAnyLoadingsCT = null;
            _startedCT?.Dispose();
            _startedCT = null;
            _finishedCT?.Dispose();
            _finishedCT = null;
            _screenResolutionCT?.Dispose();
            _screenResolutionCT = null;
            _updateCt?.Dispose();
            _updateCt = null;
        }

        /// <summary>
        /// When the preloader is already hidden, the callback still runs, right away.
        /// </summary>
        public void Hide(Action callback = null)
        {
            Debug.Log("Preloader Hide");

            if (!_view.activeSelf)
            {
                callback?.Invoke();
                return;
            }

            // The art is cleared at once, leaving only the black screen, which fades from opaque
            // to transparent over _fadeTime before the teardown.
            setAlphas(_everythingElseSetters, Color.clear);

            tweenAlphas(_blackScreenSetter, Color.black, 1f, 0f).OnComplete(() =>
            {
                _progressBarHead.enabled = false;

                _view.SetActive(false);
                _dynamicView.SetActive(false);

                _ct2?.Dispose();
                _ct2 = null;
                _ct3?.Dispose();
                _ct3 = null;
                _checkingFinishingWithoutAnyLoadingsCT?.Dispose();
                _checkingFinishingWithoutAnyLoadingsCT = null;
                _startedCT?.Dispose();
                _startedCT = null;
                _finishedCT?.Dispose();
                _finishedCT = null;
                _screenResolutionCT?.Dispose();
                _screenResolutionCT = null;
                _updateCt?.Dispose();
                _updateCt = null;

                Debug.Log(_loadingTimeDiagnosticsStopwatch.Value.PrintResults());
                _preloaderIsShowing.Publish(false);
                // Sends the step only while the shared flag is false and sets the flag first, so
                // later Hides skip it.
                if (!_locationsFirstLoadedAnalitics.Value)
                {
                    _locationsFirstLoadedAnalitics.Publish(true);
                    Debug.Log("ILoadStepsAnalyticsSender.SendStep(LoadSteps.LocationLoadedFirstTime)");
                    _convergence.Value.Ask<ILoadStepsAnalyticsSender>().SendStep(LoadSteps.LocationLoadedFirstTime);
                }
                callback?.Invoke();
            });
        }

        void setAlphas(IEnumerable<Action<Color>> setters, Color value)
        {
            foreach (var setter in setters)
            {
                setter?.Invoke(value);
            }
        }

        TweenerCore<float, float, FloatOptions> tweenAlphas(IEnumerable<Action<Color>> setters, Color c, float from, float to)
        {
            // Tweens a captured local float, and each update pushes it as the alpha of c, with c's
            // RGB unchanged, to every setter. Hide passes black with 1 to 0, so the black screen
            // goes from opaque to transparent.
            float alpha = from;

            return DOTween.To(() => alpha, value => alpha = value, to, _fadeTime).OnUpdate(()=>
            {
                setAlphas(setters, new Color(c.r, c.g, c.b, alpha));
            });
        }
    }
}
