/*
 * Waits in this animator state for the next actor event, and a queued command answers yes. The
 * actor is declared dead, with WereDead set and done() called, in two cases: a check for an empty
 * or entered-free CellList starts a _deathAcceptancePreiod-second timer, or the hero moves farther
 * than _maxDistanceFromHeroForActorToLive from CurrentCell. Both hero subscriptions are created on
 * entry only if absent, and they are disposed on exit or before death is declared.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

namespace VelroLix {
	public class NewMoveCommands : ReloadCheckingStateBase {
		[SerializeField]
		private Vector2IntValue _heroCoordinates;
		[SerializeField]
		private Vector2IntReactiveStatefulValue _heroReactiveCoordinates;
		[SerializeField]
		private IntValue _visibleRadius;
		[SerializeField]
		private IntReactiveStatefulValue _heroCurrentLocationId;
		[SerializeField]
		private NewLocationGraphValue _mapGraph;
		[SerializeField, Tooltip("Если за это время мы не получили приказа идти куда-либо, а последняя полученная команда была Delete - можно считать что мы сдохли.")]
		private float _deathAcceptancePreiod = 0.5f;
		[SerializeField]
		private FloatValue _maxDistanceFromHeroForActorToLive;

		private IDisposable _heroLocationIdCt;
		private IDisposable _heroReactiveCoordinatesCt;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);
			var sharedState = getComponent<ActorsMoverSMSharedState>();
			
			runValidationRoutine(
				() => sharedState.MapUpdateCommands.Count > 0,
				onCommandCame);
			runValidationRoutine(
				() => sharedState.CellList.Count == 0 || sharedState.CellList.Count(cellStruct => cellStruct.Entered) == 0,
				startThinkingBoutDeath, false);

			// The null checks keep a re-entry from stacking a second subscription.
			if (_heroLocationIdCt == null) {
				_heroLocationIdCt = _heroCurrentLocationId.ReactiveValue.Subscribe(newLocationId => {
				});
			}

			if (_heroReactiveCoordinatesCt == null) {
				_heroReactiveCoordinatesCt = _heroReactiveCoordinates.ReactiveValue.Subscribe(heroCoords => {
					// Distance is Euclidean over global coordinates. Example: the hero is at
					// (10,0), CurrentCell is at (3,0) and the limit is 5; the distance of 7
					// exceeds the limit, so the actor is declared dead.
					if (Vector2Int.Distance(heroCoords, sharedState.CurrentCell.GlobalCoordinates) >
					    _maxDistanceFromHeroForActorToLive.Value) {
						// Both subscriptions are released before done(), so no later hero change
						// reaches this state.
						_heroLocationIdCt?.Dispose();
						_heroLocationIdCt = null;
						_heroReactiveCoordinatesCt?.Dispose();
						_heroReactiveCoordinatesCt = null;
						sharedState.WereDead = true;
						done();
					}
				});
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateExit(animator, stateInfo, layerIndex);
			_heroLocationIdCt?.Dispose();
			_heroLocationIdCt = null;
			_heroReactiveCoordinatesCt?.Dispose();
			_heroReactiveCoordinatesCt = null;
		}

		private void onCommandCame() {
			var sharedState = getComponent<ActorsMoverSMSharedState>();
			var lastCmd = sharedState.MapUpdateCommands.Peek();
			yes();
		}

		/// <summary>
		/// The timer callback mirrors the distance-based death path: it releases both
		/// subscriptions, sets WereDead and calls done().
		/// </summary>
		private void startThinkingBoutDeath() {
			observeOnce(Observable.Timer(TimeSpan.FromSeconds(_deathAcceptancePreiod)),
				() => {
					_heroLocationIdCt?.Dispose();
					_heroLocationIdCt = null;
					_heroReactiveCoordinatesCt?.Dispose();
					_heroReactiveCoordinatesCt = null;
					getComponent<ActorsMoverSMSharedState>().WereDead = true;
					done();
				}, true);
		}
	}
}
