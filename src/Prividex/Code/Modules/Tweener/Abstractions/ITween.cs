/*
 * Declares the handle returned for one tween, used to stop, finish, shape or repeat it.
 */
using System;

namespace Prividex.Code.Modules.Tweener.Abstractions
{
	public interface ITween
	{
		void Kill();
		void Complete();
		void OnComplete(Action callback);
		void OnKill(Action callback);
		void SetEase(TweenerEasing easing);
		void SetLoops(int loops);
		void OnStepComplete(Action callback);
	}
}
