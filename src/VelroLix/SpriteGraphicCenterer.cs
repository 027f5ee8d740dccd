/*
 * Gradually moves this object so the player's visible sprite centers on the working area rather
 * than the whole window. recalculateBounds computes the target from the two rects and the pixel
 * size. It is rerun when a graphic is initialized and when the pixel size, screen width or scale
 * slider changes. Update then steps toward the target each frame until the step is small enough.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class SpriteGraphicCenterer : MonoBehaviour
	{
		[SerializeField]
		LoadableGraphicPlayer _lgPlayer;
		[SerializeField]
		RectValue _workingAreaRect;
		[SerializeField]
		RectValue _wholeWindowAreaRect;
		[SerializeField]
		FloatReactiveStatefulValue _pixelSize;
		[SerializeField]
		Transform _scale;
		[SerializeField]
		FloatReactiveStatefulValue _scaleSliderValue;
		[SerializeField]
		Interpolator _interpolator;

		/// <summary>
		/// Step length at or below which centering counts as finished.
		/// </summary>
		private float _deltaCap = 0.02f;
		private LoadableGraphic _lgCache;
		private SpriteRenderer _renderer;
		private Vector3 _targetCenter;
		/// <summary>
		/// Set while the remaining step is within the cap; Update does nothing while it is set.
		/// </summary>
		private bool _centered;

		void Start()
		{
			_lgPlayer.OnGraphicInitialized += onGraphicInitialized;
			// A slider value of 0 is treated as scale 1 here and in the other handlers.
			_pixelSize.ReactiveValue.Subscribe(value =>
			{
				if (_lgCache != null)
					recalculateBounds(_lgCache, _scaleSliderValue.Value == 0f ? 1 : _scaleSliderValue.Value);
			}).AddTo(this);
			this.ObserveEveryValueChanged(_ => Screen.width).Subscribe((_) =>
			{
				if (_lgCache != null)
                    recalculateBounds(_lgCache, _scaleSliderValue.Value == 0f ? 1 : _scaleSliderValue.Value);
			});
			_scaleSliderValue.ReactiveValue.Subscribe(value =>
			{
				if (_lgCache != null)
					recalculateBounds(_lgCache, value);
			}).AddTo(this);
		}

		void OnDestroy()
		{
			_lgPlayer.OnGraphicInitialized -= onGraphicInitialized;
		}

		/// <summary>
		/// Clears the flag after recalculating, so a newly initialized graphic is always recentred.
		/// </summary>
		void onGraphicInitialized(LoadableGraphic lg)
		{
			recalculateBounds(lg, _scaleSliderValue.Value == 0f ? 1 : _scaleSliderValue.Value);
			_centered = false;
		}

		void recalculateBounds(LoadableGraphic lg, float sliderScale)
		{
			// The graphic is cached before the checks, so later triggers recompute with the latest
			// graphic even if it was not ready the first time.
			_lgCache = lg;
			if (lg == null || lg.Scenes == null || lg.Scenes.Length == 0 || lg.Scenes[0].Sequences[0].Sprites == null || _lgPlayer.Renderers == null)
				return;
			var sprite = lg.Scenes[0].Sequences[0].Sprites[0];
			var ab = lg.Scenes[0].Sequences[0].Bits[0];
			var size = sprite.rect.size;
			var workingAreaPosition = _workingAreaRect.Value.position;
			var workingAreaCenter = workingAreaPosition + _workingAreaRect.Value.size * 0.5f;
			var wholeWindowPosition = _wholeWindowAreaRect.Value.position;
			var wholeWindowCenter = wholeWindowPosition + _wholeWindowAreaRect.Value.size * 0.5f;
			// Offset of the working area's center from the window's center, in screen pixels.
			var center = workingAreaCenter - wholeWindowCenter;
			var pixelsPerUnit = sprite.pixelsPerUnit * sliderScale;
			// Pixels become world units. For example, centers (600,400) and (500,400) with pixel
			// size 0.01 give a target of (1,0).
			var actualSize = center * _pixelSize.Value;
			_targetCenter = actualSize;
			_renderer = _lgPlayer.Renderers.Where(r => r.sprite != null).FirstOrDefault();
			if (_renderer == null)
				return;
			var bounds = _renderer.bounds;
			var position = _targetCenter - bounds.center;
			// The step is a tenth of the remaining offset; a step above the cap restarts
			// centering.
			var velocity = position * 0.1f;
			if (velocity.magnitude > _deltaCap)
				_centered = false;
		}

		/// <summary>
		/// Each frame moves a tenth of the way from the sprite's bounds center toward the target.
		/// Centering stops once that tenth is 0.02 or less, meaning the offset is within 0.2 units.
		/// </summary>
		void Update()
		{
			if (_centered)
				return;
			// Until the player has renderers, the target is recomputed each frame and no movement
			// is made.
			if (_lgPlayer.Renderers == null)
			{
				recalculateBounds(_lgCache, _scaleSliderValue.Value == 0f ? 1 : _scaleSliderValue.Value);
			}
			else
			{
				_renderer = _lgPlayer.Renderers.Where(r => r.sprite != null).FirstOrDefault();
				if (_renderer == null)
					return;
				var bounds = _renderer.bounds;
				var position = _targetCenter - bounds.center;
				var velocity = position * 0.1f;
				// Movement goes through the interpolator as a target local position rather than
				// being set directly.
				_interpolator.SetTargetLocalPosition(transform.localPosition + velocity);
				if (velocity.magnitude <= _deltaCap)
					_centered = true;
			}
		}
	}
}
