/*
 * Shows a hint next to the hovered map cell with its location id and coordinates. Start subscribes
 * to the reactive hover values and caches the latest of each in fields. FastUpdate then shows or
 * hides the view on each tick according to IsShowing. While the view is shown, it rebuilds the
 * localized text and moves the view to the cell's position plus _offset.
 */
using TMPro;
using UniRx;
using UnityEngine;
using Prividex.Scripts.Extensions;

namespace VelroLix
{
    public class CellInfoHint : FastUpdatableMonoBehaviour
    {
        [SerializeField] private IntReactiveStatelessValue _cellMouseOverLocationId;
        [SerializeField] private IntReactiveStatelessValue _cellMouseOverIndex;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverLocalGridCoords;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverGlobalGridCoords;
        [SerializeField] private Vector3ReactiveStatelessValue _cellMouseOverWorldPos;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private GameObject _view;
        [SerializeField] private MyGrid _grid;
        [SerializeField] private Vector3 _offset;
        [SerializeField] private ConvergenceConnectorValue _convergence;

        private int _locationId;
        private int _index;
        private Vector2Int _localGridCoords, _globalGridCoords;
        private Vector3 _worldPos;

        /// <summary>
        /// Set from outside; FastUpdate reacts to it on its next run.
        /// </summary>
        public bool IsShowing { get; set; }

        private void Start()
        {
            _cellMouseOverLocationId.ReactiveValue.Subscribe(value => _locationId = value);
            _cellMouseOverIndex.ReactiveValue.Subscribe(value => _index = value);
            _cellMouseOverLocalGridCoords.ReactiveValue.Subscribe(value => _localGridCoords = value);
            _cellMouseOverGlobalGridCoords.ReactiveValue.Subscribe(value => _globalGridCoords = value);
            _cellMouseOverWorldPos.ReactiveValue.Subscribe(value => _worldPos = value);
        }

        protected override void FastUpdate()
        {
            if (!IsShowing)
            {
                // SetActive is called only when the state actually changes.
                if (_view.activeSelf)
                    _view.SetActive(false);
            }
            else
            {
                if (!_view.activeSelf)
                    _view.SetActive(true);
                
                // The coords argument is x, y and the cell's index within its location, computed
                // as y * HexagonsPerLocationX + x; if that constant were 10, local (3,2) would
                // give 3,2,23.
                _text.text =
                    _convergence.GetAndReplaceLocalizedString("LocationClient.coords_hint",
                        ("locationId", _locationId.ToString()),
                        ("coords", $"{_localGridCoords.x},{_localGridCoords.y},{_localGridCoords.y * GlobalMapSettings.HexagonsPerLocationX + _localGridCoords.x}")
                    );

                // The position comes from the global coordinates, while the text uses the local
                // ones.
                var position = _grid.GetGlobalPositionOfGridCoords(_globalGridCoords) + _offset;
                _view.transform.position = position;
            }
        }
    }
}
