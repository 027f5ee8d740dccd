/*
 * Routes mouse hover, left click and right click over sprite colliders ahead of the grid-cell
 * handling in CellsInteractionsFilter. Each filter receives a phase and the cell callback. At the
 * GlobalGridCoords phase it raycasts from the cursor, asks the listeners in each hit's
 * SpriteRendererInputModuleListenersCache, and stores the answer. Later phases use that answer to
 * decide whether the cell callback runs, and the Index phase clears it. Opening UI or an
 * out-of-scope signal mutes all three filters until the next fast update and tells hovered
 * listeners that they are no longer under the cursor.
 */
using System;
using VelroLix;
using Prividex.Code.Common;
using UniRx;
using UnityEngine;
using Object = System.Object;

namespace VelroLix
{
    public class SpriteRendererColliderInputModule : FastUpdatableMonoBehaviour
    {
        /// <summary>
        /// The layer mask for every raycast here; only colliders on these layers can reach
        /// listeners.
        /// </summary>
        public LayerMask _spritesColliderLayer;
        
        [SerializeField] private Texture2D _cursorStandard;
        [SerializeField] private Texture2D _cursorPointy;
        [SerializeField] private UnitReactiveStatelessValue _isOutOfScope;
        [SerializeField] private ConvergenceConnectorValue _convergence;

        private bool _clicked;
        /// <summary>
        /// Set by hideGraphics and cleared on each fast update. While it is true, every filter
        /// returns at once and the cell callback is not called.
        /// </summary>
        private bool _outOfScope;
        private Camera _camera;
        private Transform _cameraTransform;
        /// <summary>
        /// The hover answer from the GlobalGridCoords phase, kept for the later phases of the same
        /// pass; it is null between passes. isLoadable is true when some listener reported the
        /// cursor over it.
        /// </summary>
        private (Action action, bool isLoadable)? _mouseOverResult;
        /// <summary>
        /// The click action chosen at GlobalGridCoords. A non-null value means a sprite took the
        /// click, so the cell callback is held back for the rest of the pass.
        /// </summary>
        private Action _mouseClickResult;
        /// <summary>
        /// Plays the same role for right clicks.
        /// </summary>
        private Action _mouseRightClickResult;


        [SerializeField] private int _debugGraphicValue;

        /// <summary>
        /// Needs a main camera and a CellsInteractionsFilter on this same object. It installs the
        /// three filters there so that the cell filter hands each phase to them.
        /// </summary>
        private void Start()
        {
            _camera = Camera.main;
            _cameraTransform = _camera.transform;
            
            var fixedCellEvents = GetComponent<CellsInteractionsFilter>();
            fixedCellEvents.MouseOverFilter = mouseOverFilter;
            fixedCellEvents.MouseDownFilter = mouseClickFilter;
            fixedCellEvents.MouseRightDownFilter = mouseRightClickFilter;

            // Opening any UI, and each out-of-scope signal, clears hover state and mutes the
            // filters.
            _convergence.Value.Ask<Prividex.Code.Modules.UI.Management.Abstractions.IUiManager>().OnUiOpen += _ => hideGraphics();
            _isOutOfScope.ReactiveValue.Subscribe(_ => hideGraphics());
        }

        protected override void FastUpdate()
        {
            // Clearing the flag here means a hideGraphics call blocks filter calls only until the
            // next fast update.
            _outOfScope = false;
        }

        /// <summary>
        /// Phases must arrive with GlobalGridCoords first and Index last in each pass. Any other
        /// phase that arrives while _mouseOverResult is null throws, because .Value is read on an
        /// empty nullable.
        /// </summary>
        private void mouseOverFilter(MouseInteractionInfoPhase phase, Action callback)
        {
            if (_outOfScope) return;

            switch (phase)
            {
                case MouseInteractionInfoPhase.GlobalGridCoords:
                    
                    _mouseOverResult = onMouseOver();

                    // When no sprite listener reports the cursor over it, the cell hover still
                    // runs; when one does, the cell hover is held back.
                    if (!_mouseOverResult.Value.isLoadable)
                        callback?.Invoke();
                    

                    // Runs the winning listener's OnOver. If nothing is hovered, it runs the last
                    // visited listener's OnNotOver instead, which may be null.
                    _mouseOverResult.Value.action?.Invoke();
                    break;
                case MouseInteractionInfoPhase.None:
                case MouseInteractionInfoPhase.WorldPos:
                case MouseInteractionInfoPhase.LocationId:
                case MouseInteractionInfoPhase.LocalGridCoords:
                case MouseInteractionInfoPhase.WorldRotation:
                    
                    if (!_mouseOverResult.Value.isLoadable)
                        callback?.Invoke();
                    
                    break;
                case MouseInteractionInfoPhase.Index:
                    if (!_mouseOverResult.Value.isLoadable)
                        callback?.Invoke();

                    // Cleared at the end of the pass so the next pass computes a fresh answer.
                    _mouseOverResult = null;
                    break;
            }
        }

        private void mouseClickFilter(MouseInteractionInfoPhase phase, Action callback)
        {
            if (_outOfScope) return;
            
            switch (phase)
            {
                case MouseInteractionInfoPhase.GlobalGridCoords:

                    _mouseClickResult = onClick();
                    
                    // If a matching listener's OnClick is null, it counts as no hit and the cell
                    // click goes through.
                    if (_mouseClickResult == null)
                        callback?.Invoke();
                    else
                        _mouseClickResult.Invoke();
                    break;
                case MouseInteractionInfoPhase.None:
                case MouseInteractionInfoPhase.WorldPos:
                case MouseInteractionInfoPhase.LocationId:
                case MouseInteractionInfoPhase.LocalGridCoords:
                case MouseInteractionInfoPhase.WorldRotation:

                    // A null field here is legal, unlike in the hover filter, so early phases
                    // simply pass the click on to cells.
                    if (_mouseClickResult == null)
                        callback?.Invoke();
                    break;
                case MouseInteractionInfoPhase.Index:
                    
                    if (_mouseClickResult == null)
                        callback?.Invoke();

                    // Reset at Index so that a click found in one pass cannot block cells in the
                    // next.
                    _mouseClickResult = null;
                    break;
            }
        }
        
        /// <summary>
        /// Mirrors mouseClickFilter for right clicks and uses onRightClick to choose the action.
        /// </summary>
        private void mouseRightClickFilter(MouseInteractionInfoPhase phase, Action callback)
        {
            if (_outOfScope) return;
            
            switch (phase)
            {
                case MouseInteractionInfoPhase.GlobalGridCoords:

                    _mouseRightClickResult = onRightClick();
                    
                    if (_mouseRightClickResult == null)
                        callback?.Invoke();
                    else
                        _mouseRightClickResult.Invoke();
                    break;
                case MouseInteractionInfoPhase.None:
                case MouseInteractionInfoPhase.WorldPos:
                case MouseInteractionInfoPhase.LocationId:
                case MouseInteractionInfoPhase.LocalGridCoords:
                case MouseInteractionInfoPhase.WorldRotation:

                    if (_mouseRightClickResult == null)
                        callback?.Invoke();
                    
                    break;
                case MouseInteractionInfoPhase.Index:
                    
                    if (_mouseRightClickResult == null)
                        callback?.Invoke();

                    _mouseRightClickResult = null;
                    break;
            }
        }
        
        /// <summary>
        /// Sends OnNotOver to every mouse-over listener on every sprite collider under the cursor,
        /// with no hit test, so anything hovered is reset.
        /// </summary>
        private void onMouseExit()
        {
            var ray = _camera.ScreenPointToRay(Input.mousePosition);

            var hits = Physics.RaycastAll(ray, Mathf.Infinity, _spritesColliderLayer);

            for (int i = 0; i < hits.Length; i++)
            {
                var cache = hits[i].collider.GetComponent<SpriteRendererInputModuleListenersCache>();

                if (cache == null)
                    continue;

                foreach (var listener in cache.MouseOverListeners)
                {
                    listener.OnNotOver?.Invoke();
                }
            }
        }

        /// <summary>
        /// Tests every mouse-over listener on every hit cache. When a listener's rotation differs
        /// from its collider's, the ray is intersected with the listener's own plane (its forward
        /// as normal, through its position) and that distance is passed on. If the ray misses the
        /// plane, the listener is skipped. For example, with listener A passing and B failing, B is
        /// told OnNotOver at once and (A.OnOver, true) is returned. If none pass, the last visited
        /// listener's OnNotOver comes back with false.
        /// </summary>
        private (Action action,bool isLoadable) onMouseOver()
        {
            var ray = _camera.ScreenPointToRay(Input.mousePosition);

            var hits = Physics.RaycastAll(ray, Mathf.Infinity, _spritesColliderLayer);

            Action notOver = null, over = null;

            for (int i = 0; i < hits.Length; i++)
            {
                var cache = hits[i].collider.GetComponent<SpriteRendererInputModuleListenersCache>();

                if (cache == null)
                    continue;
                
                var alignedRotation = cache.ColliderTransform.rotation;
                
                foreach (var listener in cache.MouseOverListeners)
                {
                    var loadable = listener as LoadableGraphicPlayer;
                    
                    notOver = listener.OnNotOver;

                    var t = listener.Transform;
                    // RaycastHit is a struct, so changing distance affects only this copy and not
                    // the hits array.
                    var hit = hits[i];
                    
                    if (alignedRotation != t.rotation)
                    {
                        var plane = new Plane(t.forward, t.position);
                        float enter = 0;

                        if (!plane.Raycast(ray, out enter))
                            continue;
                        
                        hit.distance = enter;
                    }

                    if (listener.CheckMouseOver(ray, hit))
                    {
                        // A later passing listener overwrites an earlier one, and RaycastAll
                        // returns hits in no set order.
                        over = listener.OnOver;
                    }
                    else
                    {
                        notOver?.Invoke();
                    }
                }
            }

            if (over != null)
                return (over, true);

            return (notOver, false);
        }

        /// <summary>
        /// Uses the same plane adjustment as hover. Returns OnClick of the first listener, in hit
        /// and cache order, whose CheckClicking passes, or null when none pass.
        /// </summary>
        private Action onClick()
        {
            var ray = _camera.ScreenPointToRay(Input.mousePosition);
            
            var hits = Physics.RaycastAll(ray, Mathf.Infinity, _spritesColliderLayer);

            for (int i = 0; i < hits.Length; i++)
            {
                var cache = hits[i].collider.GetComponent<SpriteRendererInputModuleListenersCache>();

                if (cache == null)
                    continue;
                
                var alignedRotation = cache.ColliderTransform.rotation;
                
                foreach (var listener in cache.ClicksListeners)
                {
                    var t = listener.Transform;
                    var hit = hits[i];

                    if (alignedRotation != t.rotation)
                    {
                        var plane = new Plane(t.forward, t.position);
                        float enter = 0;

                        if (!plane.Raycast(ray, out enter))
                            continue;
                        
                        hit.distance = enter;
                    }

                    if (listener.CheckClicking(ray, hit))
                    {
                        return listener.OnClick;
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// Runs the same search and the same CheckClicking test as onClick, but returns
        /// OnRightClick.
        /// </summary>
        private Action onRightClick()
        {
            var ray = _camera.ScreenPointToRay(Input.mousePosition);
            
            var hits = Physics.RaycastAll(ray, Mathf.Infinity, _spritesColliderLayer);

            for (int i = 0; i < hits.Length; i++)
            {
                var cache = hits[i].collider.GetComponent<SpriteRendererInputModuleListenersCache>();

                if (cache == null)
                    continue;
                
                var alignedRotation = cache.ColliderTransform.rotation;
                
                foreach (var listener in cache.ClicksListeners)
                {
                    var t = listener.Transform;
                    var hit = hits[i];

                    if (alignedRotation != t.rotation)
                    {
                        var plane = new Plane(t.forward, t.position);
                        float enter = 0;

                        if (!plane.Raycast(ray, out enter))
                            continue;
                        
                        hit.distance = enter;
                    }

                    if (listener.CheckClicking(ray, hit))
                    {
                        return listener.OnRightClick;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Mutes the filters for the rest of this update and clears hover on whatever lies under
        /// the cursor.
        /// </summary>
        private void hideGraphics()
        {
            _outOfScope = true;
            onMouseExit();
        }
        
    }
}
