/*
 * Declares the Unity tween service: an easing list, getter and setter delegates, and methods that
 * take a target or a getter and setter pair, an end value and a duration in seconds, and return an
 * ITween handle. The TweenAnythingTo overloads reach any value through caller-supplied delegates,
 * while the other methods take specific components.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Tweener.Abstractions
{
	/// <summary>
	/// Members take implicit values starting at 0, so Unset is the default value, and inserting a
	/// member renumbers every member after it.
	/// </summary>
	public enum TweenerEasing
	{
		Unset,
		Linear,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InElastic,
		OutElastic,
		InBounce,
		OutBounce,
		InOutQuart,
		InOutExpo,
		OutSine,
		OutExpo,
		InSine,
	}

	/// <summary>
	/// The out and in variance only applies to reference type arguments, so it has no effect for
	/// the Vector3, float and int uses below.
	/// </summary>
	public delegate T TweenerGetter<out T>();

	public delegate void TweenerSetter<in T>(T newValue);

	public interface ITweener
	{
		ITween TweenFillAmountOfImage(Image image, float endValue, float duration);
		ITween TweenAnythingTo(TweenerGetter<Vector3> getter, TweenerSetter<Vector3> setter, Vector3 endValue, float durationSeconds);
		ITween TweenAnythingTo(TweenerGetter<float> getter, TweenerSetter<float> setter, float endValue, float durationSeconds);
		ITween TweenAnythingTo(TweenerGetter<int> getter, TweenerSetter<int> setter, int endValue, float durationSeconds);
		ITween TweenCanvasGroupAlphaTo(CanvasGroup canvasGroup, float endValue, float durationSeconds);
		/// <summary>
		/// The optional parameters default to no delay, Unset easing and no callback; System.Action
		/// is written out in full because only UnityEngine namespaces are imported.
		/// </summary>
		ITween TweenMaterialColorTo(Material material, Color color, float durationSeconds, float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset, System.Action onComplete = null);
		ITween TweenSpriteRendererColorTo(SpriteRenderer spriteRenderer, Color color, float durationSeconds, float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset, System.Action onComplete = null);
		ITween TweenGraphicColorTo(Graphic graphic, Color color, float durationSeconds, float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset, System.Action onComplete = null);
		ITween TweenTransformPositionTo(Transform transformToTween, Vector3 targetPosition, float durationSeconds, float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset, System.Action onComplete = null);
		ITween TweenTransformLocalPositionTo(Transform transformToTween, Vector3 targetPosition, float durationSeconds, float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset, System.Action onComplete = null);
		ITween TweenTransformScaleTo(Transform transformToTween, Vector3 targetScale, float durationSeconds, float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset, System.Action onComplete = null);
		ITween TweenTransformRotateTo(Transform transformToTween, Vector3 endValue, float durationSeconds, float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset, System.Action onComplete = null);
		/// <summary>
		/// Object here is UnityEngine.Object, and importing System would make this name ambiguous.
		/// </summary>
		void KillTweensOf(Object target, bool complete = false);
		ITween DelayedCall(float delaySeconds, System.Action callback);
	}
}
