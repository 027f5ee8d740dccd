/*
 * Decides whether stepping onto the next cell means a fight. The answer is yes when any actor view
 * of a race rival to the hero stands on that cell and no otherwise. There are two shortcuts: one
 * for a cell outside the graph and one for a fight at point B the player already knows about.
 */
using System.Linq;
using UnityEngine;


namespace VelroLix {
	public class IsThereAFightInTheNextMove : LocationStateBase {
		[SerializeField] private NewLocationGraphValue _mapGraph = null;
		[SerializeField] private IntValue _locationId = null;
		[SerializeField] private NewCellValue _nextStep = null;
		[SerializeField] private ActorViewWrapperEnumerableValue _actorsViews = null;
		[SerializeField] private Vector2IntValue _pointA = null;
		[SerializeField] private Vector2IntValue _pointB = null;
		[SerializeField] private BoolValue _playerKnowsThatHeIsGoingToFight = null;
		[SerializeField] private ActorRaceValue _heroRace = null;


		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);

			// A step outside the map graph collapses point B onto point A and answers yes.
			if (!this._mapGraph.Value.ContainsCellGlobalCoordinates(this._nextStep.Cell.GlobalCoordinates)) {
				this._pointB.Publish(this._pointA.Value);
				this.yes();
				return;
			}

			var cell = this._mapGraph.Value.GetCellByCellGlobalCoordinates(this._nextStep.Cell.GlobalCoordinates);
			// A fight at point B that the player already knows about is not reported again.
			if (cell.GlobalCoordinates == this._pointB.Value && this._playerKnowsThatHeIsGoingToFight.Value) {
				this.no();
				return;
			}

			var enumerable = this._actorsViews.Value.Where((view) => view.Race.IsRivalTo(this._heroRace.Value) && view.GetGlobalGridPosition() == cell.GlobalCoordinates);
			bool isAnotherActorConcurents = enumerable.Any();

			if (isAnotherActorConcurents) {
				this.yes();
				return;
			} else {
				this.no();
			}

		}
	}
}
