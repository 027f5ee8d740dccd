using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    /// <summary>A grid object drawn by one sprite renderer, which its animators set the frames of.</summary>
    public interface IGridObject2D : IGridObject
    {
        SpriteRenderer SpriteRenderer { get; }
    }

    /// <summary>A grid object that may ask to stay shown (and animated) outside the visible area.</summary>
    public interface IAlwaysShowable
    {
        bool IsAlwaysShowable { get; }
        bool IsRazmap { get; }
    }

    /// <summary>A map object's view, taken from and returned to the objects' pool and placed on the grid.</summary>
    public interface IObjectView : IGridObject
    {
    }

    /// <summary>A location's view (its background instance) that is told the id of the location it shows.</summary>
    public interface ILocationIdOwner
    {
        int LocationId { set; }
    }

    /// <summary>The fog over a location not yet shown: rolled in over it, lifted once the location is ready.</summary>
    public interface IFogOfWar
    {
        IObservable<Unit> OnRolled { get; }
        void Lift(IObservable<Unit> readyToVisuallyDisappear = null, Action callback = null);
        void Roll();
    }

    /// <summary>
    /// Estimates the map's area in view: which location and fog cells come into it (load) and leave it (unload),
    /// given the lists of those MapService keeps.
    /// </summary>
    public interface IMapAreaEstimator
    {
        IObservable<Vector2Int> LoadFog { get; }
        IObservable<Vector2Int> UnloadFog { get; }
        IObservable<Vector2Int> LoadLocation { get; }
        IObservable<Vector2Int> UnloadLocation { get; }
        void StartEstimate(List<Vector2Int> locationCoords, List<Vector2Int> fogCoords);
        void StopEstimate();
    }

    /// <summary>Where a move pointer's gizmos are drawn: behind the actors or in front of them.</summary>
    public enum GizmoLocation
    {
        Back,
        Forward,
    }

    /// <summary>What the location editor edits: the locations (their cells) or the objects on them.</summary>
    public enum EditingState
    {
        Locations,
        Objects,
    }

    /// <summary>The animations of a playable actor, by direction.</summary>
    public enum PlayableActorsAnimation
    {
        Idle,
        Idle1,
        Idle2,
        IdleBreath,
        BreathLeft,
        BreathRight,
        BreathUpLeft,
        BreathUpRight,
        BreathDownLeft,
        BreathDownRight,
        WalkLeft,
        WalkRight,
        WalkUpLeft,
        WalkUpRight,
        WalkDownLeft,
        WalkDownRight,
    }

    /// <summary>The graphic editor's templates: what the edited graphic is made for.</summary>
    public enum GraphicTemplate
    {
        None,
        Actor,
        Mob,
        Object,
    }

    /// <summary>What a grid wrapper places: backgrounds or cells, kept on the grid or pulled to the hero (gravity).</summary>
    public enum GridWrapperType
    {
        Background,
        Cell,
        GravityBackground,
        GravityCell,
    }

    /// <summary>The side a field's text keeps to.</summary>
    public enum FieldLayoutControllerTextAlign
    {
        Left,
        Right,
    }

    /// <summary>A recorded map update of a cell, replayed by the hexagon views.</summary>
    public class MapUpdatePlaybackCellInfoRecord
    {
    }
}
