/*
 * Base class for Animator state behaviours that drive the state machine controller found on the
 * animator's GameObject. On entering a state it resolves the controller, clears the sent-command
 * flag and starts a per-frame micro coroutine that polls registered validations. On exit it
 * disposes every pending subscription and validation. Subclasses wait on observables with
 * observeOnce or on polled conditions with runValidationRoutine, and send yes, no, done,
 * disconnected or setReload. Only the first of these commands is forwarded per state entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using JetBrains.Annotations;

namespace VelroLix
{
    public abstract class LocationStateBase : StateMachineBehaviour
    {

        [SerializeField] private UnityEvent _onBeforeEnterState = new UnityEvent();

        /// <summary>
        /// Fetched on entry when null and cleared on exit, so it is looked up again on every entry.
        /// </summary>
        private IStateMachineController _stateMachine;
        /// <summary>
        /// Set by the first command sent during a state and reset on entry. Any later command in
        /// the same state is dropped.
        /// </summary>
        private bool _commandSentFlag;
        /// <summary>
        /// Subscriptions from observeOnce that have not fired yet. They are disposed together on
        /// exit or when a stop is requested.
        /// </summary>
        private List<IDisposable> _cancellationTokens = new List<IDisposable>();
        private Animator _animatorCache;

        private string _lastCommandName;

        protected bool debug { get; private set; } = false;
        /// <summary>
        /// True between entry and exit. The validation coroutine keeps looping only while this
        /// stays true.
        /// </summary>
        protected bool enabled { get; private set; }

        #region SendCommandsToStateMachine

        protected void yes() => sendCommandToStateMachine(_stateMachine.Yes);
        protected void no() => sendCommandToStateMachine(_stateMachine.No);
        protected void done() => sendCommandToStateMachine(_stateMachine.Done);
        protected void disconnected() => sendCommandToStateMachine(_stateMachine.Disconnected);
        protected void setReload(bool val) => sendCommandToStateMachine(() => _stateMachine.SetReload(val));
        protected bool SaveToDestroy { get => _stateMachine.SaveToDestroy; set => _stateMachine.SaveToDestroy = value; }

        #endregion

        /// <summary>
        /// Works only while the state is active, because the controller reference is null before
        /// the first entry and after exit.
        /// </summary>
        protected T getComponent<T>() => _stateMachine.GetComponentInChildren<T>();

        private void sendCommandToStateMachine(System.Action command)
        {
            if (_commandSentFlag)
            {
                return;
            }

            _commandSentFlag = true;
            _lastCommandName = command.Method.Name;
            command();
        }


        protected void observeOnce<T>(IObservable<T> obsevable, System.Action action, bool exitOnCall = false) => observeOnce(obsevable, val => { action?.Invoke(); }, exitOnCall);

        /// <summary>
        /// Runs the action on the first value only. The flag handles observables that emit during
        /// Subscribe: in that case ct is still null inside the callback, so the subscription is
        /// disposed right after Subscribe returns instead of being stored. With exitOnCall, the
        /// first value also disposes every other pending subscription and clears all validations
        /// before the action runs.
        /// </summary>
        protected void observeOnce<T>(IObservable<T> obsevable, Action<T> action, bool exitOnCall = false)
        {
            IDisposable ct = null;
            bool subscriberInvokedImmediatelyFlag = false;
            ct = obsevable.Subscribe(val =>
            {
                subscriberInvokedImmediatelyFlag = true; // делается не из-за отсутствия у ISubject знаний о том, был ли он под-письман сразу после Subscribe, или "с задержкой", а из-за невозможности считать состояние ISubject.IsUnsubscribed, которое из соображений "приватности" явлется "protected/internal" полем.
                ct?.Dispose();
                if (exitOnCall)
                    voidAllCts();

                action?.Invoke(val);
            });

            if (subscriberInvokedImmediatelyFlag)
                ct?.Dispose();
            else
                _cancellationTokens.Add(ct);
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            _onBeforeEnterState?.Invoke();
            if (debug)
                Debug.Log(GetType().Name + ".OnStateEnter");
            // enabled has to be true before the coroutine starts, or its loop would end at once.
            // Resetting the flag lets this entry send a command again.
            enabled = true;
            _commandSentFlag = false;
            initialize(animator);
            // Runs on UniRx's MainThreadDispatcher, one step per frame, until enabled turns false.
            MainThreadDispatcher.StartUpdateMicroCoroutine(validationRoutine());
        }

        private void initialize(Animator animator)
        {
            if (_stateMachine == null)
            {
                _stateMachine = animator.GetComponent<IStateMachineController>();
                // Throws when the animator's GameObject has no IStateMachineController component.
                if (_stateMachine == null)
                    throw new ApplicationException("_stateMachine == null!");
            }

            _animatorCache = animator;
        }

        private void voidAllCts()
        {
            // Validations are cleared here as well, so a stop requested by either a validation or
            // an observable cancels both kinds of wait.
            _validations.Clear();
            for (int i = 0; i < _cancellationTokens.Count; i++)
                _cancellationTokens[i]?.Dispose();
            _cancellationTokens.Clear();
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Pending subscriptions and validations are dropped first, so none of their callbacks
            // fires after the state is left.
            voidAllCts();

            _animatorCache = null;
            _stateMachine = null;

            enabled = false;
            if (debug)
                Debug.Log(GetType().Name + ".OnStateExit");
            base.OnStateExit(animator, stateInfo, layerIndex);
        }

        private struct ValidationStruct
        {
            public readonly Func<bool> ValidationFunc;
            public readonly System.Action CallOnTrue;
            public readonly bool StopAllValidationsAndObservablesAfterCall;

            public ValidationStruct(Func<bool> validationFunc, System.Action callOnTrue, bool stopAllValidationsAndObservablesAfterCall)
            {
                ValidationFunc = validationFunc;
                CallOnTrue = callOnTrue;
                StopAllValidationsAndObservablesAfterCall = stopAllValidationsAndObservablesAfterCall;
            }
        }
        private readonly List<ValidationStruct> _validations = new List<ValidationStruct>();

        /// <summary>
        /// Checks every validation each frame in registration order. A true condition runs its
        /// callback once. The entry is then removed, or, if its stop flag is set, all validations
        /// and pending subscriptions are cleared, which also ends the inner loop. Only
        /// NullReferenceException is caught and logged; any other exception escapes the routine.
        /// </summary>
        private IEnumerator validationRoutine()
        {
            while (enabled)
            {
                for (int i = 0; i < _validations.Count; i++)
                {
                    try
                    {
                        var curr = _validations[i];
                        if (curr.ValidationFunc())
                        {
                            curr.CallOnTrue();
                            if (curr.StopAllValidationsAndObservablesAfterCall)
                                voidAllCts();
                            else
                                _validations.RemoveAt(i--);
                        }
                    }
                    catch (NullReferenceException ex)
                    {
                        Debug.LogWarningFormat("validationRoutine: _validations = {0}, count = {1}, i = {2}", _validations, _validations.Count, i);
                        Debug.LogWarning("Ex msg = " + ex.Message);
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Validations are not deduplicated, so registering the same function twice polls it twice.
        /// </summary>
        protected void runValidationRoutine(Func<bool> validationFunc, System.Action callOnTrue, bool stopAllValidationsAndObservablesAfterCall = false) => _validations.Add(new ValidationStruct(validationFunc, callOnTrue, stopAllValidationsAndObservablesAfterCall));
    }
}
