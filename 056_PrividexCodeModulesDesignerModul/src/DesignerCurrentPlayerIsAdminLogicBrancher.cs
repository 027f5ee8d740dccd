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
		
		IEnumerator Start()
		{
			ICurrentPlayerModelProvider provider = MainConvergence.Ask<ICurrentPlayerModelProvider>();
			IPlayerModel model = provider.GetPlayerModel();
			
			IGlobalPreloader blocker = MainConvergence.Ask<IGlobalPreloader>();
			// The global preloader stays shown for as long as the player model is not yet
			// populated.
			blocker.LoadBegin();
			while (model.IsPopulated == false)
			{
				yield return null;
			}
			blocker.LoadEnd();
			
			// Level 30 or higher counts as admin.
			bool isAdmin = model.Level >= 30;

			// Exactly one of the two lists runs, once, after the model is populated.
			List<UnityEvent> actionsToExecute = isAdmin ? isAdminActions : isNotAdminActions;
			
			foreach (UnityEvent action in actionsToExecute)
			{
				action?.Invoke();
			}
		}
	}
}
