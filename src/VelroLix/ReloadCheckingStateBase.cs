/*
 * Extends ConnectCheckingStateBase. On every entry it also polls the reload BoolValue each frame
 * and, once the value reads true, sends SetReload(true).
 */
using UnityEngine;


namespace VelroLix
{
    public abstract class ReloadCheckingStateBase : ConnectCheckingStateBase
    {
        [SerializeField] private BoolValue _reloads;
        private bool isReload() => _reloads.Value;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            runValidationRoutine(isReload, () => setReload(true));
        }
    }
}
