/*
 * Describes a placed object in a location: its ids, sorting values, access cells, and render
 * geometry for pointer hit tests, plus calls to highlight it, move it, and refresh its pivot,
 * sorting layer and frame rate.
 */
using System.Collections.Generic;
using UnityEngine;
using Prividex.Code.Modules.Locations.Commons;

namespace Prividex.Code.Modules.Locations.Objects.Abstractions
{
    public interface ILocationsObject
    {
        Transform transform { get; }
        int Id { get; }
        int TypeId { get; }
        int ActionId { get; }
        int ActionIconId { get; }
        int LocationId { get; }
        
        /// <summary>
        /// The resolver ranks overlapping hits by SortingLayerValue first, then SortingOrder, with
        /// higher values on top.
        /// </summary>
        int SortingOrder { get; }
        int SortingLayerValue { get; }
        
        bool NoQuest { get; }
        string Title { get; }
        string IconPath { get; }
        
        List<Vector2Int> AccessCells { get; }

        Bounds RendererBounds { get; }
        Vector2[] RendererVertices { get; }
        /// <summary>
        /// Read in consecutive groups of three, with each entry an index into RendererVertices.
        /// </summary>
        ushort[] RendererTriangles { get; }
        Vector2 RendererWorldToLocalPoint(Vector2 worldPoint2D);

        void Highlight();
        void Dehighlight();

        void MoveTo(Vector3Int position);

        LocationsObjectData LocationsObjectData { get; }
        ILocationsObjectTypeData LocationsObjectTypeData { get; }

        bool DrawAABB { get; set; }

        void UpdatePivot();
        void UpdateSortingLayer();
        void UpdateFps();
    }
}
