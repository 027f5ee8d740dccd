/*
 * Controls whether one mob's name label is visible. The label is shown when names are not
 * suppressed or when this mob is selected. Hovering the mob selects it, and after the hover moves
 * elsewhere it stays selected for one more second, counted down in FastUpdate.
 */
using TMPro;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class MobName : FastUpdatableMonoBehaviour
    {
        /// <summary>
        /// Seconds the label stays visible after the hover leaves.
        /// </summary>
        private const float _timeOfOverrideVisibility = 1f;
        
        [SerializeField] private TextMeshPro _text;
        [SerializeField] private BoolReactiveStatefulValue _supressNamesValue;
        [SerializeField] private IntReactiveStatelessValue _cellOverMobIdValue;

        public int MobId;
        /// <summary>
        /// Zero or less means no countdown is running.
        /// </summary>
        private float _timeOfOverrideVisibilityLeft;

        private bool _wasOnMe;
        private bool _meSelected;

        private void Start()
        {
            _supressNamesValue.ReactiveValue.Subscribe(updateVisibility).AddTo(this);
            _cellOverMobIdValue.ReactiveValue.Subscribe(onCellOverMobIdValue).AddTo(this);
        }

        private void onCellOverMobIdValue(int mobId)
        {
            if (mobId == MobId)
            {
                _wasOnMe = true;
                _meSelected = true;
                _timeOfOverrideVisibilityLeft = 0;
                updateVisibility(_supressNamesValue.Value);
            }
            else
            {
                // Example: when the hover leaves this mob, the timer becomes 1, and after about
                // one second of frames FastUpdate clears the selection. Hovering the mob again
                // meanwhile resets the timer to 0 and keeps it selected.
                if (_wasOnMe)
                {
                    _wasOnMe = false;
                    _timeOfOverrideVisibilityLeft = _timeOfOverrideVisibility;
                }
            }
        }

        protected override void FastUpdate()
        {
            if (_timeOfOverrideVisibilityLeft <= 0)
                return;
            
            _timeOfOverrideVisibilityLeft -= Time.deltaTime;

            if (_timeOfOverrideVisibilityLeft <= 0)
            {
                _meSelected = false;
                updateVisibility(_supressNamesValue.Value);
            }
        }

        private void updateVisibility(bool supressAllNames)
        {
            // A callback may still arrive while this object is being destroyed;
            // Unity's overloaded == catches a destroyed object here.
            if (this == null || _text == null)
                return;
            
            // Shown either when names are allowed or while this mob is selected.
            _text.enabled = !supressAllNames || _meSelected;
        }
    }
}
