/*
 * Waits until the current player model is populated, keeping the global preloader shown meanwhile.
 * It then invokes either the admin or the non-admin list of UnityEvents, chosen by the player's
 * level. OnDisable stops the wait and releases the preloader, and OnEnable restarts Start from the
 * beginning, so disabling mid-wait neither leaves the preloader held nor skips the branch.
 */
using System.Collections;
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;
using UnityEngine.Events;


namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
	internal class DesignerCurrentPlayerIsAdminLogicBrancher : MonoBehaviour
	{
		[SerializeField] private List<UnityEvent> isAdminActions;
		[SerializeField] private List<UnityEvent> isNotAdminActions;

		/// <summary>
		/// Non-null only between LoadBegin and LoadEnd in Start, which tells OnDisable that it owes
		/// a LoadEnd.
		/// </summary>
		private IGlobalPreloader heldBlocker;

		/// <summary>
		/// Set only when OnDisable interrupts an unfinished wait, so a later OnEnable restarts it.
		/// </summary>
		private bool resumeWait;

		private void OnEnable()
		{
			if (resumeWait)
			{
				resumeWait = false;
				StartCoroutine(Start());
			}
		}

		private void OnDisable()
		{
			if (heldBlocker != null)
			{
				StopAllCoroutines();
				heldBlocker.LoadEnd();
				heldBlocker = null;
				resumeWait = true;
			}
		}
		
		IEnumerator Start()
		{
			ICurrentPlayerModelProvider provider = MainConvergence.Ask<ICurrentPlayerModelProvider>();
			IPlayerModel model = provider.GetPlayerModel();
			
			IGlobalPreloader blocker = MainConvergence.Ask<IGlobalPreloader>();
			// The global preloader stays shown for as long as the player model is not yet
			// populated and this brancher is enabled.
			blocker.LoadBegin();
			heldBlocker = blocker;
			while (model.IsPopulated == false)
			{
				yield return null;
			}
			heldBlocker = null;
			blocker.LoadEnd();
			
			// For example, level 30 selects isAdminActions and level 29 selects isNotAdminActions.
			bool isAdmin = model.Level >= 30;

			List<UnityEvent> actionsToExecute = isAdmin ? isAdminActions : isNotAdminActions;
			
			foreach (UnityEvent action in actionsToExecute)
			{
				action?.Invoke();
			}
		}
	}
}
