/*
 * Implements the state machine controller on top of an Animator. Each command sets a trigger, and
 * SetReload sets the Reload bool parameter.
 */
using UnityEngine;


namespace VelroLix
{
    public class LocationStateMachineController : MonoBehaviour, IStateMachineController
    {
        [SerializeField] private Animator _stateMachine;

        private const string _yesCommand = "Yes";

        public void Yes() => _stateMachine.SetTrigger(_yesCommand);

        private const string _noCommand = "No";
        public void No() => _stateMachine.SetTrigger(_noCommand);

        private const string _doneCommand = "Done";
        public void Done()
        {
            _stateMachine.SetTrigger(_doneCommand);
        }

        /// <summary>
        /// Disconnected fires the trigger named Disconnect, so the animator's parameter has to use
        /// that name.
        /// </summary>
        private const string _disconnectedCommand = @"Disconnect";
        public void Disconnected()
        {
            _stateMachine.SetTrigger(_disconnectedCommand);
        }

        private const string _reloadParameter = @"Reload";
        public void SetReload(bool val) => _stateMachine.SetBool(_reloadParameter, val);

        /// <summary>
        /// Initialize clears SaveToDestroy and Reload before re-enabling the animator. Deinitialize
        /// disables the animator and then sets Reload, so Reload stays true while it is disabled.
        /// </summary>
        public void Initialize()
        {
            SaveToDestroy = false;
            SetReload(false);
            _stateMachine.enabled = true;
        }

        public void Deinitialize()
        {
            _stateMachine.enabled = false;
            SetReload(true);
        }

        /// <summary>
        /// Starts true, so the flag reads as set until Initialize runs.
        /// </summary>
        public bool SaveToDestroy { get; set; } = true;

        T IStateMachineController.GetComponentInChildren<T>() => GetComponentInChildren<T>();
    }
}
