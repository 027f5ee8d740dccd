/*
 * Extends the grid object with actor identity fields and a second shared cache mapping grid cells
 * to the actor views on them. Position is a logical value set from outside plus an extra offset,
 * written to the transform every fast update, so GetLocalPosition returns the logical value, not
 * the transform's. Each grid override runs the base step, which maintains the general object
 * cache, then mirrors it in the actor cache.
 */
using UnityEngine;

namespace VelroLix
{
	public abstract class FastUpdatableActorViewBase : FastUpdatableGridObjectBase, IActorView
	{
		#region SerializedData

		[SerializeField] private Vector2IntActorViewListDictionaryValue _gridActors;

		#endregion

		#region Public

		public bool IsHero
		{
			get => _isHero;
			set => _isHero = value;
		}

		public int Id
		{
			get => _id;
			set => _id = value;
		}

		public int Art
		{
			get => _art;
			set => _art = value;
		}

		public int Level
		{
			get => _level;
			set => _level = value;
		}

		public Gender Gender
		{
			get => _gender;
			set => _gender = value;
		}

		public string Name
		{
			get => _name;
			set => _name = value;
		}

		public ActorRace Race
		{
			get => _race;
			set => _race = value;
		}

		/// <summary>
		/// The offset is added only when writing the transform, so it never shows up in
		/// GetLocalPosition.
		/// </summary>
		public void SetAdditionalLocalPositionOffset(Vector3 additionalOffset) => _additionalLocalPositionOffset = additionalOffset;

		public abstract void Act(Vector3 direction, float magnitude);

		public override Vector3 GetLocalPosition() => _currentPosition;

		public void SetLocalPosition(Vector3 currentPosition) => _currentPosition = currentPosition;

		public override void OnBeforeReturnToPool()
		{
			base.OnBeforeReturnToPool();
			setDefaults();
		}

		public override void OnBeforeExitPool()
		{
			base.OnBeforeExitPool();
		}

		#endregion

		#region Private

		private Vector3 _currentPosition;
		private Vector3 _additionalLocalPositionOffset;

		[SerializeField] private bool _isHero;
		[SerializeField] private int _id;
		[SerializeField] private int _art;
		[SerializeField] private int _level;
		[SerializeField] private Gender _gender;
		[SerializeField] private string _name;
		[SerializeField] private ActorRace _race;

		private void setDefaults()
		{
			Id = default;
			Level = default;
			Name = default;
			IsHero = default;
			Race = default;
			Gender = default;
			Art = default;
			_additionalLocalPositionOffset = default;
			_currentPosition = default;
		}

		protected override void FastUpdate()
		{
			// Overwrites whatever position grid placement put on the transform; e.g. logical
			// (2,3,0) with offset (0,0.5,0) puts the transform at (2,3.5,0).
			transform.localPosition = _currentPosition + _additionalLocalPositionOffset;
		}

		public override void PlaceOnGrid(MyGrid grid, Vector2Int globalCoordinates)
		{
			base.PlaceOnGrid(grid, globalCoordinates);
			addToObjectsCache(globalCoordinates);
		}

		protected override void onBeforeGridPositionUpdate()
		{
			base.onBeforeGridPositionUpdate();
			removeFromObjectsCache();
		}

		protected override void onAfterGridPositionUpdate(Vector2Int globalDestinationCoords)
		{
			base.onAfterGridPositionUpdate(globalDestinationCoords);
			addToObjectsCache(globalDestinationCoords);
		}

		public override void RemoveFromGrid()
		{
			// Cache removal comes before the base detaches the transform, because the cell key is
			// read from the transform while it is still a child of the grid.
			removeFromObjectsCache();
			base.RemoveFromGrid();
		}

		private void removeFromObjectsCache()
		{
			if (_gridActors == null) return;
			if (_grid.Value == null) return;
			// Cells whose list becomes empty are removed, so only occupied cells stay as keys.
			if (_grid.Value.ContainsChild(transform))
			{
				Vector2Int coords = _grid.Value.GetGridCoordinates(transform);
				if (_gridActors.Value.ContainsKey(coords))
				{
					_gridActors.Value[coords].Remove(this);
					if (_gridActors.Value[coords].Count == 0) _gridActors.Value.Remove(coords);
				}
			}
		}

		private void addToObjectsCache(Vector2Int position)
		{
			if (_gridActors == null) return;
			if (!_gridActors.Value.ContainsKey(position)) _gridActors.Value.Add(position, new System.Collections.Generic.List<IActorView>());
			_gridActors.Value[position].Add(this);
		}

		#endregion
	}
}
