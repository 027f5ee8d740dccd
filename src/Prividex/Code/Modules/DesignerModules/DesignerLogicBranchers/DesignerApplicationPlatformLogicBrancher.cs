/*
 * Runs inspector-configured UnityEvents in Start according to the running platform
 * (Application.platform). Each entry whose Platforms list contains that platform fires its Action,
 * and every other entry fires its ElseAction. If no entry matched, onNoneMatched runs as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;


namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
	internal class DesignerApplicationPlatformLogicBrancher : MonoBehaviour
	{
		[Serializable]
		private class PlatformActionPair
		{
			// Not used, for convenient editing in the inspector window
			[SerializeField] private string name;
			[SerializeField] internal List<RuntimePlatform> Platforms;
			[SerializeField] internal UnityEvent Action;
			[SerializeField] internal UnityEvent ElseAction;
		}

		[SerializeField] private List<PlatformActionPair> platformsAndActions;
		[SerializeField] private UnityEvent onNoneMatched;

		void Start()
		{
			bool matched = false;

			// Every entry is visited in list order, so several entries can match and each one
			// fires its own Action.
			foreach (PlatformActionPair pair in platformsAndActions)
			{
				if (pair.Platforms.Contains(Application.platform))
				{
					matched = true;
					pair.Action?.Invoke();
				}
				else
				{
					pair.ElseAction?.Invoke();
				}
			}

			// An empty list leaves matched false, so onNoneMatched runs.
			if (!matched)
			{
				onNoneMatched?.Invoke();
			}
		}
	}
}
