/*
 * Keeps the quest arrow's local position tied to the map offset, with y divided by a fixed factor,
 * except in editor mode.
 */
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class QuestArrowHeroFollower : FastUpdatableMonoBehaviour
    {
        [SerializeField] Vector3ReactiveStatefulValue _mapOffset;
        [SerializeField] BoolReactiveStatefulValue _isEditor;
        [SerializeField] MyGrid _grid;
        [SerializeField] BoolReactiveStatefulValue _arrowIsShoving;

        private void Start()
        {
            _grid.PlaceOnGrid(Vector2Int.zero, transform);
            transform.SetLocalDefaults();

            // Each time the showing flag turns true, the position is updated at once instead of on
            // the next fast update; AddTo ends the subscription with this component.
            _arrowIsShoving.ReactiveValue.Where(b => b).Subscribe(_ => FastUpdate()).AddTo(this);
        }

        protected override void FastUpdate()
        {
            if (_isEditor.Value)
                return;
            transform.localPosition = new Vector3(_mapOffset.Value.x, _mapOffset.Value.y / 1.5432658f, 0f);
        }
    }
}
