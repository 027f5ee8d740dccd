/*
 * Reference-counts requests to show the grab ("arm") cursor and applies any change once per frame.
 * ShowArm and HideArm only move a counter. The per-frame subscription started by Initialize
 * compares that counter with the last value it saw, setting Grab when it leaves zero and Pointer
 * when it returns to zero.
 */
using System;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "ObjectsViewsCursorManager", menuName = "TMagic/Location/Services/ObjectsViewsCursorManager")]
    public class ObjectsViewsCursorManager : ScriptableObject
    {
        [SerializeField] private ConvergenceConnectorValue _convergence;
        /// <summary>
        /// Serialized on an asset, so its value can persist between sessions; Initialize resets it
        /// and the last-seen copy.
        /// </summary>
        [SerializeField] private int _armCounter = 0;
        private int _oldArmCounter = 0;
        
        private IDisposable _ct;

        public bool ArmShowing => _armCounter > 0;
        
        public void Initialize()
        {
            _armCounter = 0;
            _oldArmCounter = 0;

            // The guard keeps a repeated Initialize from adding a second per-frame subscription.
            if (_ct == null)
                _ct = Observable.EveryUpdate().Subscribe(_ => update());
        }

        public void Deinitialize()
        {
            _ct?.Dispose();
            _ct = null;
        }

        public void ShowArm()
        {
            _armCounter++;
        }

        public void HideArm()
        {
            _armCounter--;
        }

        private void update()
        {
            // For example, going from 0 to 2 within one frame sets Grab once. Going from 2 to 1
            // changes no cursor but still updates the stored value.
            if (_oldArmCounter != _armCounter)
            {
                if (_oldArmCounter == 0 && _armCounter != 0)
                {
                    var mouseCursorController = _convergence.Value.Ask<IMouseCursorController>();
                    mouseCursorController?.SetRegularCursorTo(MouseCursors.Grab);
                }
                else if (_armCounter == 0 && _oldArmCounter != 0)
                {
                    var mouseCursorController = _convergence.Value.Ask<IMouseCursorController>();
                    mouseCursorController?.SetRegularCursorTo(MouseCursors.Pointer);
                }

                _oldArmCounter = _armCounter;
            }
        }
    }
}
