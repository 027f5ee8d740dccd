/*
 * Stops hero movement when a UI window opens. After waiting one frame it subscribes to the UI
 * manager's open event; opening any UI outside the exception list sets pointB to pointA, so the
 * target equals the current position.
 */
using System.Collections;
using System.Collections.Generic;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace VelroLix
{
	public class HeroMovementInterrupts : MonoBehaviour
	{
		[SerializeField] private Vector2IntValue _pointA;
		[SerializeField] private Vector2IntValue _pointB;
		[SerializeField] private ConvergenceConnectorValue _convergence;

		/// <summary>
		/// If uis below don't open then stop moving
		/// </summary>
		private List<Uis> uisExceptions = new List<Uis>()
		                                  {
			                                  Uis.CellInfo,
			                                  Uis.MonsterInfo,
			                                  Uis.EdgeMonitorUi,
		                                  };

		private IEnumerator Start()
		{
			// waiting for convergence to load components
			yield return null;

			_convergence.Value.Ask<IUiManager>().OnUiOpen += onUiOpen;
		}

		private void onUiOpen(Uis openUi)
		{
			if (!uisExceptions.Contains(openUi))
			{
				// With pointB equal to pointA, HasIntentionToMove's condition pointA != pointB
				// fails, so no movement intention remains.
				_pointB.Publish(_pointA.Value);
			}
		}
	}
}
