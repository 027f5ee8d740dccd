/*
 * Subscribes to the UI stack reporter's visibility changes from Start until OnDestroy, and fires
 * every whenAnyVisible event whenever the reported visible count is above zero.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
	internal class DesignerOnAnyUiOpen : MonoBehaviour
	{
		[SerializeField] private List<UnityEvent> whenAnyVisible;
		private void Start()
		{
			MainConvergence.Ask<IUiStackReporter>().SubscribeToVisibilityChanges(OnVisibilityChanged);
		}

		private void OnDestroy()
		{
			MainConvergence.Ask<IUiStackReporter>().UnsubscribeToVisibilityChanges(OnVisibilityChanged);
		}

		/// <summary>
		/// Fires for every reported count above zero, so a report of 2 after 1 fires the events
		/// again, while a count of 0 fires nothing.
		/// </summary>
		private void OnVisibilityChanged(int visibleCount)
		{
			if (visibleCount > 0)
			{
				whenAnyVisible.ForEach(x => x?.Invoke());
			}
		}
	}
}
