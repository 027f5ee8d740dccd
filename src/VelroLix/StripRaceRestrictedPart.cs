/*
 * Cuts the path at the first cell the hero's race may not pass and retargets point B to that cell.
 * Steps outside the map graph are skipped without checking.
 */
using UnityEngine;


namespace VelroLix {
	public class StripRaceRestrictedPart : LocationStateBase {
		[SerializeField] private PathValue _path = null;
		[SerializeField] private NewLocationGraphValue _mapGraph = null;
		[SerializeField] private ActorRaceValue _heroRace = null;
		[SerializeField] private Vector2IntValue _pointB = null;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);

			for (int i = 0; i < this._path.Steps.Count; i++) {
				if (!this._mapGraph.Value.ContainsCellGlobalCoordinates(this._path.Steps[i].GlobalCoordinates)) continue;

				var vertex = this._mapGraph.Value.GetCellByCellGlobalCoordinates(this._path.Steps[i].GlobalCoordinates);
				if (!vertex.Race.IsRaceWiseTraversableBy(this._heroRace.Value)) {
					// Removing index i repeatedly drops that step and every later one. Example:
					// with steps 0 to 3 and step 2 blocked, steps 0 and 1 remain and point B
					// becomes step 2's cell.
					while (this._path.Steps.Count > i)
						this._path.Steps.RemoveAt(i);
					this._pointB.Publish(vertex.GlobalCoordinates);
					break;
				}
			}

			this.done();
		}
	}
}
