/*
 * Picks a reachable destination near the requested target pointB, or cancels the move. Starting at
 * the target cell, it walks through the coordinates yielded by EnumerateHex(2) until it finds a
 * cell whose surface matches the traversable mask, holds no actor of a race other than the hero's,
 * and is race-wise traversable by the hero. On success that cell is published as pointB and done
 * is called; when no hero is listed or the enumeration runs out, pointB is reset to pointA and no
 * is called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

namespace VelroLix
{
	public class CalculateNearestTraversable : LocationStateBase
	{
		[SerializeField] private Vector2IntValue _pointA;
		[SerializeField] private Vector2IntValue _pointB;
		[SerializeField] private NewLocationGraphValue _mapGraph;
		[SerializeField] private CellSurfaceTypeValue _traversableMask;
		[SerializeField] private ActorViewWrapperEnumerableValue _actors;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			NewLocationGraph graph = _mapGraph.Value;

			NewLocationGraph.Cell cell = graph.GetCellByCellGlobalCoordinates(_pointB.Value);

			IEnumerable<ActorViewWrapper> heroes = _actors.Value.Where(a => a.IsHero);

			if (!heroes.Any())
			{
				_pointB.Publish(_pointA.Value);
				no();
				return;
			}

			ActorRace heroRace = heroes.First().Race;

			// The query is deferred, so each Contains call in the loop below scans _actors again.
			IEnumerable<Vector2Int> actorsCoordsOfAnotherRace = _actors.Value.Where(a => a.Race != heroRace).Select(a => a.GetGlobalGridPosition());

			IEnumerator<Vector2Int> expandingHex = _pointB.Value.EnumerateHex(2);

			bool couldNotFindSuitablePoint = false;

			while (!((cell.SurfaceType & _traversableMask.Value) != 0 && !actorsCoordsOfAnotherRace.Contains(cell.GlobalCoordinates)) || !cell.IsRaceWiseTraversableBy(heroRace))
			{
				if (!expandingHex.MoveNext())
				{
					couldNotFindSuitablePoint = true;
					break;
				}
				// Coordinates outside the graph are skipped without changing cell, so the loop
				// re-tests the previous cell and then moves on.
				if (graph.ContainsCellGlobalCoordinates(expandingHex.Current))
					cell = graph.GetCellByCellGlobalCoordinates(expandingHex.Current);
			}
			if (couldNotFindSuitablePoint)
			{
				_pointB.Publish(_pointA.Value);
				no();
				return;
			}

			_pointB.Publish(cell.GlobalCoordinates);
			done();
			return;
		}
	}
}
