/*
 * Creates and removes the views of map objects in response to reactive streams. Object updates
 * take pooled views from _viewService, keyed by location id and object id. Each view is placed on
 * one of five layer grids once its graphic has loaded. Removal messages and Deinitialize reset the
 * views and return them to the service. Initialize subscribes only where no subscription is held,
 * so a second call does not double-subscribe.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UniRx;
using VelroLix.XmlModels;
using VelroLix.XmlModels.Location.Objects;
using UnityEngine;
using Object = UnityEngine.Object;
using Type = VelroLix.XmlModels.Location.Objects.Type;
using Action = System.Action;

namespace VelroLix
{
    
	public class ObjectsService : MonoBehaviour, IService
	{
		#region Settings
		[SerializeField] private ObjectsViewService _viewService;

		[SerializeField] private MyGrid _grid0;
		[SerializeField] private MyGrid _grid1;
		[SerializeField] private MyGrid _grid2;
		[SerializeField] private MyGrid _grid3;
		[SerializeField] private MyGrid _grid4;
		[SerializeField] private NewLocationGraphValue _locationGraph;
		[SerializeField] private Material _razmapsMaterial;
		[SerializeField] private Material _lgMaterial;

		[SerializeField] private bool _verbose;
		[SerializeField] private BoolValue _verboseValue;
		[SerializeField] private TypeObjectPairReactiveStatelessValue _objectsRemoved;
		[SerializeField] private TypeObjectPairReactiveStatelessValue _animationsRemoved;
		[SerializeField] private ObjectsServiceUpdateReactiveStatelessValue _objectsServiceUpdates;
		#endregion

		/// <summary>
		/// Maps "locationId_objectId" keys to the view objects currently shown.
		/// </summary>
		private Dictionary<string, GameObject> _objects = new Dictionary<string, GameObject>();
		private Dictionary<string, GameObject> _animations = new Dictionary<string, GameObject>();

		private IDisposable _objectsRemovedCt;
		private IDisposable _animationsRemovedCt;
		private IDisposable _objectsUpdatesCt;
		private IDisposable _animationsUpdatesCt;


		public void Initialize(Action onFinishCallback = null, params object[] arguments)
		{
			if(_verbose || _verboseValue.Value)
				Debug.LogError("ObjectsService initialized.");

			if(_objectsRemovedCt == null)
				_objectsRemovedCt = _objectsRemoved.ReactiveValue.Subscribe(pair => RemoveObject(pair));
			if(_animationsRemovedCt == null)
				_animationsRemovedCt = _animationsRemoved.ReactiveValue.Subscribe(pair => RemoveAnimation(pair));
			if(_objectsUpdatesCt == null)
				_objectsUpdatesCt = _objectsServiceUpdates.ReactiveValue.Subscribe(data => updateObjects(data.Objects, data.XmlActions));

			if(onFinishCallback != null)
				onFinishCallback();
		}
		
		public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
		{
			_objectsRemovedCt?.Dispose();
			_objectsRemovedCt = null;
			_animationsRemovedCt?.Dispose();
			_animationsRemovedCt = null;
			_objectsUpdatesCt?.Dispose();
			_objectsUpdatesCt = null;
			_animationsUpdatesCt?.Dispose();
			_animationsUpdatesCt = null;

			deinitializeDict(_objects);
			deinitializeDict(_animations);

			if(_verbose || _verboseValue.Value)
				Debug.LogError("ObjectsService deinitialized.");

			if(onFinishCallback != null)
				onFinishCallback();
		}

		/// <summary>
		/// Resets each view as remove does, then clears the dictionary after the loop, because
		/// removing during enumeration would throw.
		/// </summary>
		private void deinitializeDict(Dictionary<string, GameObject> dict)
		{
			foreach (var pair in dict)
			{
				var obj = pair.Value;
				var view = obj.GetComponent<IObjectView>();

				view.RemoveFromGrid();
				(view as LoadableGraphicObject).OnGraphicLoadCallback = null;
				(view as LoadableGraphicObject).DeinitializeBehaviour();
				(view as LoadableGraphicObject).CustomMaterial = _lgMaterial;
                _viewService.ReturnObject(view);
			}

			dict.Clear();
		}

		/// <summary>
		/// The view id is the hit area URL's part before ".swf", taken from its last path segment,
		/// with leading '0' characters stripped; ".../00123.swf" gives "00123", then 123.
		/// </summary>
		private GameObject instantiateObject(MapObjectsStruct mapObjectsStruct, Type type, List<XmlModels.Location.Objects.Action> actions)
		{
			var exlinkage = type.HitAreaUrl;
			var filename = exlinkage.Split(new string[] { ".swf" }, StringSplitOptions.None)[0];
			var temp = filename.Split('/');
			filename = temp[temp.Length - 1];

			var sb = new StringBuilder();
			bool isNull = true;
			for (int i = 0; i < filename.Length; i++)
			{
				if (isNull && filename[i] != '0')
					isNull = false;
					
				if(!isNull)
					sb.Append(filename[i]);
			}
			filename = sb.ToString();

			var id = int.Parse(filename);
            var view = _viewService.GetObject(id);
            (view as LoadableGraphicObject).InitializeBehaviour(this, mapObjectsStruct, id, type, actions);
			var resultObj = (view as Component).gameObject;

			(view as LoadableGraphicObject).OnGraphicLoadCallback = g =>
			{
				MyGrid grid = null;
				// LayerId 0 to 4 picks the grid; any other value logs an error and leaves grid
				// null.
				switch (mapObjectsStruct.LayerId)
				{
					case 0:
						grid = _grid0;
						break;
					case 1:
						grid = _grid1;
						break;
					case 2:
						grid = _grid2;
						break;
					case 3:
						grid = _grid3;
						break;
					case 4:
						grid = _grid4;
						break;
					default:
						Debug.LogError($"Need to make new layer {mapObjectsStruct.LayerId}. And now there'll be exception...");
						break;
				}
				var coords = _locationGraph.Value.GetLocationCoordinates(mapObjectsStruct.LocationId);

			    view.RemoveFromGrid();
				view.PlaceOnGrid(grid, coords);
				(view as Component).gameObject.transform.localRotation = Quaternion.identity;
				var pos = grid.GetLocalPositionOfGridCoords(coords, true);
				// Shifts the grid position half a cell along -x and +y, adds the object's X and
				// Offset2.x, and scales each y term by 1.8389316: object Y subtracted, Offset2.y
				// added, frame height subtracted.
				var local = pos - new Vector3(grid.CellSize.x * 0.5f, grid.CellSize.y * -0.5f, 0f);
				local.x += mapObjectsStruct.X;
				local.y -= mapObjectsStruct.Y * 1.8389316f;
				local.x += g.Offset2.x;
				local.y += g.Offset2.y * 1.8389316f;

				local.y -= g.FrameSize.y * 1.8389316f;
				// z depends only on frame height, so taller graphics get a more negative z.
				local.z = -g.FrameSize.y * 1.1915845f;

				(view as Component).gameObject.transform.localPosition = local;
				(view as Component).gameObject.transform.localRotation = Quaternion.Euler(270, 0, 0);
				(view as Component).gameObject.transform.localScale = new Vector3(1, 1.1915845f, 1);
                // Objects with a non-zero ActionId outside layer 3 get _razmapsMaterial and move
                // 500 units toward the camera along its forward axis; the rest get _lgMaterial.
                // Camera.main must exist here.
                if (mapObjectsStruct.ActionId != 0 && mapObjectsStruct.LayerId != 3)
                {
                    (view as LoadableGraphicObject).CustomMaterial = _razmapsMaterial;
                    (view as Component).gameObject.transform.position += Camera.main.transform.forward * -500f;
                }
                else
                    (view as LoadableGraphicObject).CustomMaterial = _lgMaterial;

			};

			view.Size = 100;

			return resultObj;
		}

		/// <summary>
		/// Builds the same key as updateObjects; the result is false when nothing is stored under
		/// it.
		/// </summary>
		public bool RemoveAnimation(TypeObjectPair typeObjectPair)
		{
			string id = $"{typeObjectPair.Object.LocationId}_{(int)typeObjectPair.Object.Id}";
			return remove(id, _animations);
		}

		public bool RemoveObject(TypeObjectPair typeObjectPair)
		{
			string id = $"{typeObjectPair.Object.LocationId}_{(int)typeObjectPair.Object.Id}";
			return remove(id, _objects);
		}

		/// <summary>
		/// Returns false for an unknown key; otherwise takes the view off its grid, clears its load
		/// callback, deinitializes it, restores _lgMaterial, returns it to _viewService and drops
		/// the key.
		/// </summary>
		private bool remove(string dictKey, Dictionary<string, GameObject> dict)
		{
			if (!dict.ContainsKey(dictKey))
				return false;

			var obj = dict[dictKey];
			var view = obj.GetComponent<IObjectView>();

			view.RemoveFromGrid();
			(view as LoadableGraphicObject).OnGraphicLoadCallback = null;
			(view as LoadableGraphicObject).DeinitializeBehaviour();
			(view as LoadableGraphicObject).CustomMaterial = _lgMaterial;
            _viewService.ReturnObject(view);
			dict.Remove(dictKey);

			return true;
		}

		private void updateObjects(IEnumerable<TypeObjectPair> objects, List<XmlModels.Location.Objects.Action> actions)
		{
			foreach (var o in objects)
			{
				// Objects are keyed by location id and object id, the same key used on removal.
				string id = $"{o.Object.LocationId}_{(int)o.Object.Id}";
				// Existing keys are skipped, so a repeated update neither recreates nor moves an
				// object.
				if(_objects.ContainsKey(id))
				{
					continue;
				}

				_objects.Add(id, instantiateObject(o.Object, o.Type, actions));
			}
		}

		/// <summary>
		/// Same as updateObjects, but for _animations.
		/// </summary>
		private void updateAnimations(IEnumerable<TypeObjectPair> animations, List<XmlModels.Location.Objects.Action> actions)
		{
			foreach (var a in animations)
			{
				string id = $"{a.Object.LocationId}_{(int)a.Object.Id}";
				if(_animations.ContainsKey(id))
				{
					continue;
				}

				_animations.Add(id, instantiateObject(a.Object, a.Type, actions));
			}
		}

		internal void MapUpdate(IEnumerable<TypeObjectPair> objects, IEnumerable<TypeObjectPair> animations, List<XmlModels.Location.Objects.Action> actions)
		{
			
		}
	}
}
