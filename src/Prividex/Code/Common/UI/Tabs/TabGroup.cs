/*
 * Coordinates Tab components so that at most one is tracked as current. Tabs register themselves.
 * When one activates, the group records it as CurrentlyActiveTab, deactivates the rest and raises
 * OnTabActivation unless told not to. Unregistering or destroying the current tab clears it.
 */
using Prividex.Code.Common.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prividex.Code.Common.UI.Tabs
{
	[ExecuteAlways]
	public class TabGroup : MonoBehaviour
	{
		public delegate void OnTabActivationDelegate(Tab activatedTab);

		private readonly List<Tab> tabs = new List<Tab>();

		public Tab CurrentlyActiveTab { get; private set; }

		public event OnTabActivationDelegate OnTabActivation;

		internal void RegisterTab(Tab tab)
		{
			if (!tabs.Contains(tab))
			{
				tabs.Add(tab);
				// The existing selection wins over a newly joining active tab.
				if (CurrentlyActiveTab != null && tab.IsActive)
				{
					tab.Deactivate();
				}
			}
		}

		internal void UnregisterTab(Tab tab)
		{
			RemoveTab(tab);
		}

		internal void HandleTabDestroy(Tab tab)
		{
			RemoveTab(tab);
		}

		private void RemoveTab(Tab tab)
		{
			if (tabs.Contains(tab))
			{
				tabs.Remove(tab);
				if (CurrentlyActiveTab == tab)
				{
					CurrentlyActiveTab = null;
				}
			}
		}

		internal void HandleTabActivation(Tab activatedTab, bool notify = true)
		{
			if (!(activatedTab == CurrentlyActiveTab))
			{
				CurrentlyActiveTab = activatedTab;
				foreach (Tab item in tabs.Where((Tab tab) => tab != activatedTab))
				{
					item.Deactivate();
				}
				if (notify)
					OnTabActivation?.Invoke(activatedTab);
			}
		}

		public void HandleTabDisable(Tab tab)
		{
		}

		public void HandleTabEnable(Tab tab)
		{
		}

		public void ValidateOneTabIsActive()
		{
			if (!base.enabled)
			{
				return;
			}
			if (tabs.Any())
			{
				// Falls back to the first tab that is active in the hierarchy when no tab is
				// current or no registered tab is both active and visible.
				if (CurrentlyActiveTab == null || !tabs.Any((Tab tab) => tab.IsActive && tab.gameObject.activeInHierarchy))
				{
					Tab tab2 = tabs.FirstOrDefault((Tab tab) => tab.gameObject.activeInHierarchy);
					if (tab2 != null)
					{
						tab2.Activate();
						CurrentlyActiveTab = tab2;
					}
				}
				return;
			}
		}
        public List<Tab> GetRegisteredTabs()
        {
			// Returns a copy, so callers cannot change the registration list.
			return tabs.ToList();
        }
    }
}
