/*
 * Base for pooled objects placed on a MyGrid: it records the grid in a reactive property, lets the
 * grid position the transform, and keeps a shared dictionary from cell coordinates to the objects
 * in that cell. Moves go through UpdateGridPosition, which removes the cache entry at the old cell
 * before the grid moves the transform and adds one at the new cell after. Pool hooks enable the
 * component on exit and, on return, disable it, clear the grid and reset Size to 1.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace VelroLix
{
	public abstract class FastUpdatableGridObjectBase : FastUpdatableMonoBehaviour, IGridObject, IPoolObject
	{
		#region SerializedData

		[SerializeField] private Vector2IntGridObjectsListDictionaryValue _gridObjects;
		[SerializeField] private UnityEvent _onPlacedOnGid = new UnityEvent();

		#endregion

		#region Public

		public IReadOnlyReactiveProperty<MyGrid> Grid => _grid;
		public abstract float Alpha { get; }
		public abstract void SetAlpha(float alpha);
		public abstract float DefaultAlpha { get; set; }
		public abstract float Size { get; set; }

		public virtual void PlaceOnGrid(MyGrid grid, Vector2Int globalCoordinates)
		{
			_grid.Value = grid;
			grid.PlaceOnGrid(globalCoordinates, transform);
			addToObjectsCache(globalCoordinates);
			// Scale is reset to 1 after the grid has placed the transform, and each object then
			// gets a random depth offset within plus or minus 0.01 along z.
			transform.localScale = Vector3.one;
			transform.localPosition += Vector3.forward * Random.Range(-1f, 1f) * 0.01f;
			_onPlacedOnGid?.Invoke();
		}

		public void UpdateGridPosition(Vector2Int globalDestinationCoords)
		{
			onBeforeGridPositionUpdate();
			// Order matters: the old cell is read from the transform, so removal must run before
			// the grid moves it.
			_grid.Value.UpdatePositionOnGrid(transform, globalDestinationCoords);
			onAfterGridPositionUpdate(globalDestinationCoords);
		}

		protected virtual void onBeforeGridPositionUpdate()
		{
			removeFromObjectsCache();
		}

		protected virtual void onAfterGridPositionUpdate(Vector2Int globalDestinationCoords)
		{
			addToObjectsCache(globalDestinationCoords);
		}

		private void removeFromObjectsCache()
		{
			if (_gridObjects == null) return;
			if (_grid.Value.ContainsChild(transform))
			{
				Vector2Int coords = _grid.Value.GetGridCoordinates(transform);
				if (_gridObjects.Value.ContainsKey(coords))
				{
					_gridObjects.Value[coords].Remove(this);
					if (_gridObjects.Value[coords].Count == 0) _gridObjects.Value.Remove(coords);
				}
			}
		}

		private void addToObjectsCache(Vector2Int position)
		{
			if (_gridObjects == null) return;
			if (!_gridObjects.Value.ContainsKey(position)) _gridObjects.Value.Add(position, new List<IGridObject>());
			_gridObjects.Value[position].Add(this);
		}

		public virtual void RemoveFromGrid()
		{
			// Does nothing when the object is not on a grid, e.g. after returning to the pool.
			if (_grid.Value == null) return;
			removeFromObjectsCache();
			_grid.Value.RemoveFromGrid(transform);
		}

		public virtual Vector3 GetLocalPosition() => transform.localPosition;

		public Vector2Int GetGlobalGridPosition() => _grid.Value.GetGridCoordinates(transform);

		public virtual void OnBeforeExitPool() => enabled = true;

		public virtual void OnBeforeReturnToPool()
		{
			enabled = false;
			_grid.Value = null;
			Size = 1f;
		}

		public void OnAfterCreatedInPool()
		{
		}

		#endregion

		#region Private

		protected ReactiveProperty<MyGrid> _grid = new ReactiveProperty<MyGrid>();

		#endregion
	}
}
