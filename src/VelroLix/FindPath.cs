/*
 * Finds a path from pointA to pointB over unblocked or neutral-zone cells and stores it as the
 * shared path's steps. On state entry it schedules the graph's path coroutine on the main-thread
 * task queue, with the hero race and the actors on the grid, passing true as the last argument; if
 * that yields null it calls the synchronous FindPath with false instead. When neither finds a path
 * and an earlier path is still stored, pointB is moved to that path's last cell. The result
 * callback fires the animator trigger whatever the outcome, and leaving the state drops a search
 * still pending.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UniRx;

namespace VelroLix
{
	public class FindPath : LocationStateBase
	{
		[SerializeField] private NewLocationGraphValue _mapGraph;
		[SerializeField] private IntValue _locationId;
		[SerializeField] private Vector2IntValue _pointA;
		[SerializeField] private Vector2IntValue _pointB;
		[SerializeField] private PathValue _path;
		[SerializeField] private MainThreadTasksQueuer _mainThreadTasksQueuer;
		[SerializeField] private Vector2IntActorViewListDictionaryValue _actorsOnGrid;
		[SerializeField] private ActorRaceValue _heroRace;

		/// <summary>
		/// Subscription to the pending search; non-null only while one is in flight, and cleared by
		/// the result callback or by OnStateExit.
		/// </summary>
		private IDisposable _findPathCT;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			NewLocationGraph graph = _mapGraph.Value;

			NewLocationGraph.Cell cellA = graph.GetCellByCellGlobalCoordinates(_pointA.Value);
			NewLocationGraph.Cell cellB = graph.GetCellByCellGlobalCoordinates(_pointB.Value);

			logMessage($"Trying to find path from CellA ({cellA.GlobalCoordinates}) to CellB ({cellB.GlobalCoordinates}):");

			// Entering the state again while a search is pending starts no second search; the
			// first search's result is used.
			if (_findPathCT == null)
				_findPathCT = _mainThreadTasksQueuer.ScheduleTask<Stack<NewLocationGraph.Cell>>(() => graph.FindPathCoroutine(cellA,
				                                                                                cellB,
				                                                                                CellSurfaceType.UnBlocked | CellSurfaceType.NeutralZone,
				                                                                                _heroRace.Value,
				                                                                                _actorsOnGrid.Value,
				                                                                                true)
					)
				                                 .Subscribe(
					                                 pathStack =>
					                                 {
						                                 logMessage("...found something.");
						                                 // The subscription is released before the result is
						                                 // handled, so a later entry can schedule a fresh
						                                 // search.
						                                 _findPathCT?.Dispose();
						                                 _findPathCT = null;

						                                 if (pathStack != null)
						                                 {
							                                 logMessage("pathStack != null");
							                                 createAndSaveAutofillPath(pathStack, cellA, cellB);
						                                 }
						                                 else
						                                 {
							                                 logMessage("pathStack == null. Trying to find a path through race-restricted place");
							                                 Stack<NewLocationGraph.Cell> pathStackIgnoreRace = graph.FindPath(cellA, cellB, CellSurfaceType.UnBlocked | CellSurfaceType.NeutralZone, _heroRace.Value, _actorsOnGrid.Value, false);
							                                 logMessage("...found something 2.");
							                                 if (pathStackIgnoreRace != null)
							                                 {
								                                 logMessage("pathStackIgnoreRace != null");
								                                 createAndSaveAutofillPath(pathStackIgnoreRace, cellA, cellB);
							                                 }
							                                 else
							                                 {
								                                 logMessage("pathStackIgnoreRace == null.");
								                                 // The old steps are not cleared on this branch, so
								                                 // the target is pulled back to the cell where the
								                                 // previous path ended.
								                                 if (_path.Steps != null && _path.Steps.Count > 0)
									                                 _pointB.Publish(_path.Steps[_path.Steps.Count - 1].GlobalCoordinates);
							                                 }
						                                 }
						                                 // Set on every result, found or not, including both
						                                 // fallback branches.
						                                 animator.SetTrigger("WorkaroundTrigger");
					                                 }
				                                 );
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			// Unsubscribes from a search still in flight, so its result is not handled after the
			// state has been left.
			_findPathCT?.Dispose();
			_findPathCT = null;
		}

		private void createAndSaveAutofillPath(Stack<NewLocationGraph.Cell> ps, NewLocationGraph.Cell cellA, NewLocationGraph.Cell cellB)
		{
			// Popping empties the stack and keeps its top-first order: the top cell becomes
			// Steps[0], which FetchNextMove takes first. A stack holding c1 above c2 above c3
			// gives the list [c1, c2, c3].
			List<NewLocationGraph.Cell> pl = new List<NewLocationGraph.Cell>();

			while (ps.Count > 0)
				pl.Add(ps.Pop());

			// The new list replaces the stored one rather than being merged into it.
			_path.Steps = pl;

			logMessage("Last finded path:");
			logMessage($"New path. From {cellA.GlobalCoordinates} to {cellB.GlobalCoordinates}");

			for (int i = 0; i < pl.Count; i++)
			{
				logMessage($"    point {i}: {pl[i].GlobalCoordinates.x}, {pl[i].GlobalCoordinates.y}. LocId = {pl[i].LocationId}, locPos = {pl[i].LocalCoordinates}");
			}
		}

		private void logMessage(string message)
		{
		}
	}
}
