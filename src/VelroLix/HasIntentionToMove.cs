/*
 * Decides on state entry whether the hero intends to move, after syncing location data for the
 * hero's position pointA. It fires the path-end event when pointA already equals pointB, asks the
 * game-state checker to run when a non-hero actor of another race stands on pointA, and publishes
 * the location name and id of pointA's cell. It then hands the base validation routine the
 * condition pointA != pointB with yes as its outcome.
 */
using System.Linq;
using Prividex.Code.Common.Interfaces.GameState;
using com.rensavik.Unity.Convergence.Abstractions;
using UnityEngine;

namespace VelroLix
{
	public sealed class HasIntentionToMove : ReloadCheckingStateBase
	{
		[SerializeField] private Vector2IntValue _pointA;
		[SerializeField] private Vector2IntValue _pointB;
		[SerializeField] private Vector2IntUnityEventValue _onPathEndEventValue;
		[SerializeField] private StringReactiveStatefulValue _locationNameValue;
		[SerializeField] private IntReactiveStatefulValue _locationIdValue;
		[SerializeField] private NewLocationGraphValue _locationGraph;
		[SerializeField] private ConvergenceConnectorValue _convergence;
		[SerializeField] private ActorViewWrapperEnumerableValue _actors;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			if (_pointA.Value == _pointB.Value)
				_onPathEndEventValue.Value.Invoke(_pointA.Value);
			NewLocationGraph.Cell locCell = _locationGraph.Value.GetCellByCellGlobalCoordinates(_pointA.Value);

			// Without a hero in the list the rival-actor check is skipped entirely.
			ActorViewWrapper hero = _actors.Value.Where(w => w.IsHero).FirstOrDefault();
			if (hero != null)
			{
				foreach (ActorViewWrapper actor in _actors.Value)
				{
					// Only the first matching actor matters: one check is requested, then the loop
					// ends.
					if (!actor.IsHero && actor.Race != hero.Race && actor.GetGlobalGridPosition() == _pointA.Value)
					{
						IGameStateChangeChecker gameStateChangeChecker = _convergence.Value.Ask<IGameStateChangeChecker>();
						gameStateChangeChecker.CheckGameStateChange();
						break;
					}
				}
			}

			_locationNameValue.Publish(_locationGraph.Value.GetLocationName(locCell.LocationId));
			// The id is republished only when it changes, while the name is published on every
			// entry.
			if (_locationIdValue.Value != locCell.LocationId)
				_locationIdValue.Publish(locCell.LocationId);

			runValidationRoutine(() => _pointA.Value != _pointB.Value, yes);
		}
	}
}
