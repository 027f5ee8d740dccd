using com.rensavik.Unity.Converged;
using com.rensavik.Unity.MyUpdate.Abstractions;

using System;

using UnityEngine;
using UnityEngine.UI;

namespace com.rensavik.Unity.UI.Autoscroll
{
	/// <summary>
	/// Automatically set the scroll on the latest content for the given scroll rect.
	/// </summary>
	partial class Autoscroll
	: ConvergedMonoBehaviour
	{
		/// <summary>
		/// Caches content and viewport, evaluates the autoscroll flag once, then records the
		/// starting height so the first frame does not count as a height change.
		/// </summary>
		void Start()
		{
			scrollContent = scrollRect.content;
			scrollViewport = scrollRect.viewport;

			UpdateAutoscroll();
			lastVerticalContentAmount = scrollRect.content.rect.height;

			scrollRect.onValueChanged.AddListener(HandleValueChange);

			Convergence.Ask<IMyUpdateRegistry>().RegisterUpdateFunction(MyUpdate);
		}

		/// <summary>
		/// On when the view sits at the bottom (normalized y near 0) or the content fits inside the
		/// viewport.
		/// </summary>
		void UpdateAutoscroll()
		{
			var scrollContentRect = scrollContent.rect;

			//the last condition is required because first time it turns out that width and height are 0 so it would be mostly LESS and turns off all the time.
			isVerticalAutoscrollOn = scrollRect.normalizedPosition.y < 0.001f || scrollContentRect.height < scrollViewport.rect.height || scrollContentRect.height == 0f;
		}

		void HandleValueChange(Vector2 value)
		{
			UpdateAutoscroll();
		}

		void MyUpdate()
		{
			var scrollContentHeight = scrollRect.content.rect.height;
			// Only a change in content height triggers a scroll; while autoscroll is on, position
			// 0 snaps the view to the bottom, otherwise the user's position is kept.
			if (Math.Abs(scrollContentHeight - lastVerticalContentAmount) > float.Epsilon)
			{
				if (isVerticalAutoscrollOn)
				{
					scrollRect.verticalNormalizedPosition = 0f;
				}

				// Recorded even when autoscroll is off, so later growth is measured from here.
				lastVerticalContentAmount = scrollContentHeight;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Convergence?.Ask<IMyUpdateRegistry>()?.UnregisterUpdateFunction(MyUpdate);
		}
	}
}
