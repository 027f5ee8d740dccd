/*
 * Reads the current player's race in Start and invokes the Action of every entry whose Race equals
 * it. Entries run in list order, several can match, and no match runs nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;
using UnityEngine.Events;


namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
	internal class DesignerCurrentPlayerRaceLogicBrancher : MonoBehaviour
	{
		[SerializeField] private List<RaceActionPair> actions;
		
		[System.Serializable]
		private class RaceActionPair
		{
			[SerializeField] internal Races Race;
			[SerializeField] internal UnityEvent Action;
		}
		
		void Start()
		{
			Races playerRace = MainConvergence.Ask<ICurrentPlayerModelProvider>()
				.GetPlayerModel()
				.Race;
            
			// Where is lazy, so the comparison happens as the foreach enumerates.
			IEnumerable<RaceActionPair> actionsToExecute = actions
				.Where(raceActionPair => raceActionPair.Race == playerRace);

			foreach (var raceActionPair in actionsToExecute)
			{
				raceActionPair.Action?.Invoke();
			}
		}
	}
}
