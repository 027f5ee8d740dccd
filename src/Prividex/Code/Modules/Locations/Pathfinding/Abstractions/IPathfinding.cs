/*
 * Declares a grid pathfinding contract: each search hands its path of cells to a callback, and the
 * caller decides per cell whether it can be passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Pathfinding.Abstractions
{
	public interface IPathfinding
	{
		void FindPathFromTo(
			Vector2Int from,
			Vector2Int to,
			IPathfinding.PassabilityGetter passabilityGetter,
			Action<List<Vector2Int>> resultHandler);

		/// <summary>
		/// Overload that takes an array of target cells instead of a single one.
		/// </summary>
		void FindPathFromTo(
			Vector2Int from,
			Vector2Int[] to,
			IPathfinding.PassabilityGetter passabilityGetter,
			Action<List<Vector2Int>> resultHandler);

		void Cancel();

		public delegate List<Vector2Int> NeighboursGetter(Vector2Int cell);
		public delegate bool PassabilityGetter(Vector2Int cell);
	}
}
