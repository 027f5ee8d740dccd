/*
 * Builds the notification settings screen. The Start coroutine holds the global preloader and
 * polls once per frame until the settings provider is ready. It then releases the preloader and
 * instantiates one group prefab per group model. If the object is disabled mid-wait, the coroutine
 * stops, the preloader is released and the wait restarts on the next enable.
 */
using System.Collections;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.NotificationsSettings.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.NotificationsSettings
{
	internal class NotificationsSettings : MonoBehaviour
	{
		[SerializeField]
		private NotificationsSettingsGroup groupPrefab;

		[SerializeField]
		private Transform groupsContainer;

		private IGlobalPreloader heldBlocker;

		private bool resumeWait;

		private void OnEnable()
		{
			// Set only by OnDisable when it cut a wait short, so a completed build is not
			// repeated.
			if (resumeWait)
			{
				resumeWait = false;
				StartCoroutine(Start());
			}
		}

		private void OnDisable()
		{
			// heldBlocker is non-null only between LoadBegin and LoadEnd, so each LoadBegin gets
			// exactly one LoadEnd.
			if (heldBlocker != null)
			{
				StopAllCoroutines();
				heldBlocker.LoadEnd();
				heldBlocker = null;
				resumeWait = true;
			}
		}



		private IEnumerator Start()
		{
			// Both services are looked up each time the wait for the provider begins.
			INotificationsSettingsModelProvider modelProvider = MainConvergence.Ask<INotificationsSettingsModelProvider>();
			IGlobalPreloader                    blocker       = MainConvergence.Ask<IGlobalPreloader>();

			blocker.LoadBegin();
			heldBlocker = blocker;
			while (!modelProvider.IsReady)
			{
				yield return null;
			}
			// Cleared before LoadEnd, so a later disable cannot release the preloader a second
			// time.
			heldBlocker = null;
			blocker.LoadEnd();
			
			
			INotificationsSettingsModel model = modelProvider.GetModel();
			
			var groupsModels = model.GetAllGroupsModels();
			foreach (var groupModel in groupsModels)
			{
				var group = Instantiate(groupPrefab, groupsContainer);
				group.Run(groupModel);
			}
		}
	}
}
