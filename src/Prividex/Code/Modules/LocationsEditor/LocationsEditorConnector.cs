/*
 * Lets editor UI pieces reach the live editor through a shared asset instead of a direct scene
 * reference. Whoever owns the editor assigns EditorInstance, and each command method forwards to
 * it unchanged, so a command sent before that assignment throws on a null reference. Handlers
 * register and unregister with the editor convergence. GetHandlers asks that same convergence for
 * every registered object of the requested type.
 */
using System.Collections.Generic;
using UnityEngine;
using com.rensavik.Unity.Convergence.Abstractions;

namespace Prividex.Code.Modules.LocationsEditor
{
    internal class LocationsEditorConnector : ScriptableObject
    {
        [SerializeField]
        private AbstractConvergence editorConvergence;
        /// <summary>
        /// Assigned from outside and null until then. All forwarding methods depend on it.
        /// </summary>
        internal LocationsEditor EditorInstance { get; set; }
        internal void SelectObject(int id) => EditorInstance.SelectObject(id);
        internal void DeselectSelectedObject() => EditorInstance.DeselectSelectedObject();
        internal void MoveSelectedObjectByDelta(Vector2Int deltaPosition) => EditorInstance.MoveSelectedObjectByDelta(deltaPosition);
        internal void MoveSelectedObjectPivotByDelta(Vector2Int deltaPosition) => EditorInstance.MoveSelectedObjectPivotByDelta(deltaPosition);
        internal void MoveSelectedObject(Vector2Int position) => EditorInstance.MoveSelectedObject(position);
        /// <summary>
        /// Reads from the same convergence that RegisterHandler and UnregisterHandler change.
        /// </summary>
        internal List<T> GetHandlers<T>() => editorConvergence.AskAll<T>();
        internal void AddObject(int typeId) => EditorInstance.AddObject(typeId);
        internal void DeleteObject(int id) => EditorInstance.DeleteObject(id);
        internal void ToggleObjectsBounds() => EditorInstance.ToggleObjectsBounds();
        internal void KostylSetSelectedLocationsObjectIdToTypeId() => EditorInstance.KostylSetLocationIdToTypeId();
        internal void KostylSetSelectedLocationsObjectIdToRegularId() => EditorInstance.KostylSetLocationIdToRegularId();
        internal void ChangeDisplayLayer(string displayLayerName) => EditorInstance.ChangeDisplayLayer(displayLayerName);
        internal void UpdateSelectedObjectLayer() => EditorInstance.UpdateSelectedObjectLayer();
        internal void SetSelectedObjectFps(int fps) => EditorInstance.SetSelectedObjectFps(fps);
        public void RegisterHandler(ILocationsEditorHandler handler) => editorConvergence.Register(handler);
        public void UnregisterHandler(ILocationsEditorHandler handler) => editorConvergence.Unregister(handler);
    }
}
