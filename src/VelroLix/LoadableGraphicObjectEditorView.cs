using System;
using UnityEngine;

namespace VelroLix
{
    /// <summary>
    /// The location editor's handle over one renderer of a map object: a collider over the sprite that
    /// ObjectsViewsEditorInputModule's ray finds; a click raises OnClick (the object is chosen for editing), a drag
    /// moves the object's view by the pointer's offset from where the drag began.
    /// </summary>
    public class LoadableGraphicObjectEditorView : MonoBehaviour
    {
        public event Action OnClick;

        private LoadableGraphicObject _object;
        private Vector3 _dragStart;

        public void Initialize(SpriteRenderer spriteRenderer, LoadableGraphicObject loadableGraphicObject)
        {
            _object = loadableGraphicObject;
            var bounds = spriteRenderer.bounds;
            transform.position = bounds.center;
            var box = GetComponent<BoxCollider>() ?? gameObject.AddComponent<BoxCollider>();
            box.size = bounds.size;
        }

        public void Click() => OnClick?.Invoke();

        public void OnDragStart() => _dragStart = _object.transform.localPosition;

        public void OnDrag(Vector2Int delta) => _object.transform.localPosition = _dragStart + new Vector3(delta.x, delta.y, 0f);

        public void OnDragEnd()
        {
        }
    }
}
