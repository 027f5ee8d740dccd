using System.Collections.Generic;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.Objects.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.PvrSequence.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Objects {
    /// <summary>
    /// One map object from the factory's pool: its art is the PVR sequence of its type
    /// (files/locations/objects/type id.json on the statics host), drawn on its layer's sorting layer
    /// with the pivot offset; its hit area is the drawn frame's mesh.
    /// </summary>
    internal class LocationsObject : MonoBehaviour, ILocationsObject {
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private AbstractPvrSequence sequencePlayer;
        [SerializeField] private Color highlightColor = new Color(1.25f, 1.25f, 1.25f);

        private LocationsLayersMapping layersMapping;

        internal string CacheBreaker { get; private set; }
        public LocationsObjectData LocationsObjectData { get; private set; }
        public ILocationsObjectTypeData LocationsObjectTypeData { get; private set; }

        public int Id => LocationsObjectData.Id;
        public int TypeId => LocationsObjectData.TypeId;
        public int ActionId => LocationsObjectData.ActionId;
        public int ActionIconId => LocationsObjectData.ActionIconId;
        public int LocationId => LocationsObjectData.LocationId;
        public int SortingOrder => spriteRenderer.sortingOrder;
        public int SortingLayerValue => spriteRenderer.sortingLayerID;
        public bool NoQuest => LocationsObjectTypeData?.No_quest == "1";
        public string Title => LocationsObjectTypeData?.Title;
        public string IconPath => LocationsObjectTypeData?.IconUrl;
        public List<Vector2Int> AccessCells => LocationsObjectData.AccessCells;
        public bool DrawAABB { get; set; }

        public Bounds RendererBounds => spriteRenderer.bounds;
        public Vector2[] RendererVertices => spriteRenderer.sprite != null ? spriteRenderer.sprite.vertices : null;
        public ushort[] RendererTriangles => spriteRenderer.sprite != null ? spriteRenderer.sprite.triangles : null;

        /// <summary>
        /// From the frame's top left corner, as its mesh is given (the resolver turns y downwards).
        /// </summary>
        public Vector2 RendererWorldToLocalPoint(Vector2 worldPoint2D) {
            var bounds = spriteRenderer.bounds;
            return worldPoint2D - new Vector2(bounds.min.x, bounds.max.y);
        }

        internal void Run(LocationsObjectRunData runData) {
            layersMapping = runData.LayersMapping;
            LocationsObjectData = runData.LocationsObjectData;
            LocationsObjectTypeData = runData.LocationsObjectDataExtension;
            CacheBreaker = runData.CacheBreaker;
            name = $"{LocationsObjectTypeData?.Title ?? "Object"} {Id}";
            gameObject.SetActive(true);
            MoveTo(runData.Position);
            UpdatePivot();
            UpdateSortingLayer();
            sequencePlayer.PlayFromUrl(new AbstractPvrSequence.Parameters {
                DescriptorUrl = $"{MainConvergence.Ask<IStaticsHostUrlProvider>().GetStaticsHostUrl()}files/locations/objects/{TypeId:D8}.json",
                CacheBreaker = CacheBreaker,
                Fps = LocationsObjectData.Fps > 0 ? LocationsObjectData.Fps : 24,
                Loop = true,
                StartFromRandomFrame = true
            });
        }

        internal void Shutdown() {
            sequencePlayer.Stop();
            Dehighlight();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The type data of a running object has changed when any field but those the types' Compare skips has.
        /// </summary>
        internal bool CompareData(LocationsObjectData data) => LocationsObjectData.Compare(data);

        internal bool CompareExtensionData(ILocationsObjectTypeData data) => LocationsObjectTypeData != null && LocationsObjectTypeData.Compare(data);

        public void Highlight() => spriteRenderer.color = highlightColor;

        public void Dehighlight() => spriteRenderer.color = Color.white;

        public void MoveTo(Vector3Int position) => transform.position = position;

        /// <summary>
        /// The pivot offset moves the art, not the object, so the object keeps its place on the map.
        /// </summary>
        public void UpdatePivot() => spriteRenderer.transform.localPosition = new Vector3(-LocationsObjectData.PivotOffset.x, -LocationsObjectData.PivotOffset.y);

        public void UpdateSortingLayer() => spriteRenderer.sortingLayerID = layersMapping[LocationsObjectData.Layer].id;

        public void UpdateFps() => sequencePlayer.Fps = LocationsObjectData.Fps;
    }
}
