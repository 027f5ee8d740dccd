/*
 * Defines AccessZonePair, a named grid coordinate with value equality, and a loader component that
 * holds a location's parsed map data in public lists. getObjectFromFlash maps one flash-side
 * static object description into a MapObjectsStruct, turning its access zone into a dictionary of
 * AccessZonePair keyed by the same name. Deinitialize withdraws the started-load count if a load
 * subscription is still held, disposes every subscription, clears all lists and sets OnDataUpdate
 * to null so observers see the data gone.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;


namespace VelroLix {
	/// <summary>
	/// Two pairs are equal only when both Name and Coords match, and the hash combines the same two
	/// fields so equal pairs hash alike.
	/// </summary>
	[Serializable] public struct AccessZonePair {
		public string Name;
		public Vector2Int Coords;

		public AccessZonePair(string name, Vector2Int coords) {
			this.Name = name;
			this.Coords = coords;
		}

		/// <summary>
		/// The pattern match makes null or a value of any other type compare unequal.
		/// </summary>
		public override bool Equals(object obj) {
			return obj is AccessZonePair pair &&
				   Name == pair.Name &&
				   Coords.Equals(pair.Coords);
		}

		/// <summary>
		/// Multiplies the running value and adds each field's hash, relying on integer overflow
		/// wrapping in the default unchecked context; the default string comparer hashes a null
		/// Name without throwing.
		/// </summary>
		public override int GetHashCode() {
			int hashCode = 822783421;
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
			hashCode = hashCode * -1521134295 + Coords.GetHashCode();
			return hashCode;
		}
	}

	public class LocationDataMapLoader : MonoBehaviour, IService, ILoader {
		[SerializeField] private StringValue _locationDataPath = null;
		[SerializeField] private IHttpServerContainer _server = null;
		[SerializeField] private StringValue _httpHost = null;
		[SerializeField] private NewLocationGraphValue _mapGraph = null;

		[SerializeField] private IntReactiveStatefulValue _numberOfGraphicsLoadingsStarted = null;
		[SerializeField] private IntReactiveStatefulValue _numberOfGraphicsLoadingsFinished = null;
		[SerializeField] private MainThreadTasksQueuer _mainThreadTasksQueuer = null;
		[SerializeField] private MyStopwatchValue _loadingTimeDiagnosticsStopwatch = null;

		public LoaderState State { get; private set; }
		public string WhatWeAreRequestingFor { get; private set; }
		public DateTime MapBuildTime;
		public readonly List<CellSurfaceType> Surface = new List<CellSurfaceType>();
		public readonly List<CellRaceType> Behaviour = new List<CellRaceType>();
		public readonly List<MapTransitionsStruct> Transitions = new List<MapTransitionsStruct>();
		public readonly List<MapObjectsStruct> Objects = new List<MapObjectsStruct>();
		public readonly List<int> Neighbours = new List<int>();
		public readonly List<MapObjectsStruct> Animations = new List<MapObjectsStruct>();
		/// <summary>
		/// Typed as the loader itself so subscribers read the lists from it; Deinitialize sets it
		/// to null.
		/// </summary>
		public readonly ReactiveProperty<LocationDataMapLoader> OnDataUpdate = new ReactiveProperty<LocationDataMapLoader>();
		private MapObjectsStruct[] _objects;
		private MapObjectsStruct[] _animations;

		private IDisposable _ct = null;
		private IDisposable _ct1 = null;
		private IDisposable _ct2 = null;

		public void PackMapFile() {
		}

		public void Initialize(Action onFinishCallback = null, params object[] arguments) {
			this.State = LoaderState.WaitingForRequiredData;
			var idHolder = this.GetComponent<LocationController>();
			var nameHolder = this.GetComponent<IMapInfoProvider>();
			var timeInfoLoader = this.GetComponent<LocationTimeInfoLoader>();
			throw new NotImplementedException("Этот класс теперь вообще не нужен");
		}

		/// <summary>
		/// Copies field by field: Height, Width and Rotation are cast to int, and the nested type
		/// description is copied into a new MapObjectTypeStruct.
		/// </summary>
		private MapObjectsStruct getObjectFromFlash(FlashRewrittenClassStructure.locations.statics.StaticObjectInfo flashObject) {
			MapObjectsStruct flashifiedObject = new MapObjectsStruct();
			flashifiedObject.AccessType = (MapObjectAccessType)flashObject.AccessType;
			flashifiedObject.AccessZone = new Dictionary<string, AccessZonePair>();
			// Each key is cast to string and each value to Vector2Int. A failed cast throws, and
			// Dictionary.Add throws if the same key turns up twice.
			var keys = flashObject.AccessZone.Keys;
			for (int i = 0; i < keys.Length; i++)
				flashifiedObject.AccessZone.Add((string)keys[i], new AccessZonePair((string)keys[i], (Vector2Int)flashObject.AccessZone[keys[i]]));
			flashifiedObject.ActionId = flashObject.ActionId;
			flashifiedObject.AllowHide = flashObject.AllowHide;
			flashifiedObject.AlwaysShowAnimation = flashObject.AlwaysShowAnimation;
			flashifiedObject.Description = flashObject.Description;
			flashifiedObject.Height = (int)flashObject.Height;
			flashifiedObject.Id = flashObject.Id;
			flashifiedObject.InitDelayMax = flashObject.InitDelayMax;
			flashifiedObject.InitDelayMin = flashObject.InitDelayMin;
			flashifiedObject.LayerId = flashObject.LayerId;
			flashifiedObject.LinkObjectAction = flashObject.LinkObjectAction;
			flashifiedObject.LinkObjectId = flashObject.LinkObjectId;
			flashifiedObject.LocationId = flashObject.LocationId;
			flashifiedObject.Name = flashObject.Name;
			flashifiedObject.PathIconId = flashObject.PathIconId;
			flashifiedObject.RaceId = flashObject.RaceId;
			flashifiedObject.RepeatDelayMax = flashObject.RepeatDelayMax;
			flashifiedObject.RepeatDelayMin = flashObject.RepeatDelayMin;
			flashifiedObject.Rotation = (int)flashObject.Rotation;
			flashifiedObject.Type = new MapObjectTypeStruct {
				Description = flashObject.Type.Description,
				HitAreaUrlBase = flashObject.Type.HitAreaUrlBase,
				IconUrl = flashObject.Type.IconUrl,
				Id = flashObject.Type.Id,
				Name = flashObject.Type.Name,
				NoQuest = flashObject.Type.NoQuest,
				Reload = flashObject.Type.Reload,
				Title = flashObject.Type.Title,
			};
			flashifiedObject.Width = (int)flashObject.Width;
			flashifiedObject.X = flashObject.X;
			flashifiedObject.Y = flashObject.Y;
			return flashifiedObject;
		}

		public void Deinitialize(Action onFinishCallback = null, params object[] arguments) {
			// Only a load subscription that is still held counts as started, so the counter is
			// taken back before it is disposed.
			if (this._ct != null) {
				this._numberOfGraphicsLoadingsStarted.Publish(this._numberOfGraphicsLoadingsStarted.Value - 1);
				this._ct?.Dispose();
				this._ct = null;
			}
			this._ct1?.Dispose();
			this._ct2?.Dispose();
			this.State = LoaderState.Disabled;
			this.WhatWeAreRequestingFor = null;
			this.MapBuildTime = default;
			this.Surface.Clear();
			this.Behaviour.Clear();
			this.Transitions.Clear();
			this.Objects.Clear();
			this.Neighbours.Clear();
			this.Animations.Clear();
			// Publishing null tells subscribers the data is gone.
			this.OnDataUpdate.Value = null;
			this._ct1 = null;
			this._ct2 = null;
			if (onFinishCallback != null) onFinishCallback();
		}
	}
}
