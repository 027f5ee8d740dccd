/*
 * Carries skill-hint requests from any sender to the hint view. A request holds a skill, an
 * optional parent skill, a mode, and for dialogs OK and Cancel callbacks. Requests travel through
 * a shared scriptable reactive value. SkillHintModel subscribes to it in Start and turns each
 * request into a state (closed, hint or dialog), a current mode, the dialog callbacks, and a push
 * on Data. The presenter polls the state and mode each frame and listens to Data. A null request
 * closes an open hint.
 */
using System;
using System.Collections.Generic;
using VelroLix.Common;
using UniRx;
using UnityEngine;

namespace VelroLix.SkillTree
{
    public class SkillHintInfo
    {
        public readonly Cont Cont;
        public readonly Cont ParentCont;
        public readonly Mode Mode;
        public readonly bool IsDialog;
        public readonly Action OnOkCallback;
        public readonly Action OnCancelCallback;

        public SkillHintInfo(Mode mode, Cont cont, Cont parentCont = null, bool isDialog = false, Action onDialogOk = null, Action onDialogCancel = null)
        {
            Mode = mode;
            Cont = cont;
            ParentCont = parentCont;
            IsDialog = isDialog;
            OnOkCallback = onDialogOk;
            OnCancelCallback = onDialogCancel;
        }

        public override bool Equals(object obj)
        {
            // Value equality over all six fields. Cont uses its default comparer. Delegates
            // compare equal when they have the same target and method list, so two infos built
            // from the same arguments and the same delegate instances are equal.
            return obj is SkillHintInfo info &&
                   EqualityComparer<Cont>.Default.Equals(Cont, info.Cont) &&
                   EqualityComparer<Cont>.Default.Equals(ParentCont, info.ParentCont) &&
                   Mode == info.Mode &&
                   IsDialog == info.IsDialog &&
                   EqualityComparer<Action>.Default.Equals(OnOkCallback, info.OnOkCallback) &&
                   EqualityComparer<Action>.Default.Equals(OnCancelCallback, info.OnCancelCallback);
        }

        public override int GetHashCode()
        {
            // Hashes the same fields that Equals compares, so equal infos hash alike. Overflow in
            // the multiply-and-add wraps, because C# arithmetic is unchecked by default.
            int hashCode = 83462767;
            hashCode = hashCode * -1521134295 + EqualityComparer<Cont>.Default.GetHashCode(Cont);
            hashCode = hashCode * -1521134295 + EqualityComparer<Cont>.Default.GetHashCode(ParentCont);
            hashCode = hashCode * -1521134295 + Mode.GetHashCode();
            hashCode = hashCode * -1521134295 + IsDialog.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<Action>.Default.GetHashCode(OnOkCallback);
            hashCode = hashCode * -1521134295 + EqualityComparer<Action>.Default.GetHashCode(OnCancelCallback);
            return hashCode;
        }
    }

    /// <summary>
    /// The concrete subclass gives the generic base a type that the asset menu can create and that
    /// a serialized field can reference.
    /// </summary>
    [CreateAssetMenu(fileName = "SkillHintInfosReactiveStatefulValue", menuName = "TMagic/SkillTree/SkillHintInfosReactiveStatefulValue", order = 0)]
    public class SkillHintInfosReactiveStatefulValue : ReactiveStatefulValueBase<SkillHintInfo>
    {

    }

    public class SkillHintModel : MonoBehaviour
    {
        [SerializeField] private SkillHintInfosReactiveStatefulValue _skillHintInfos;

        [Serializable]
        public enum State
        {
            Closed,
            Hint,
            Dialog
        }
        public State CurrentState { get; private set; }
        public Mode CurrentMode { get; private set; }

        public Action OnOk { get; private set; }

        public Action OnCancel { get; private set; }

        /// <summary>
        /// Exposed only as an observable but backed by a ReactiveProperty. The show methods cast it
        /// back and force a notification, so repeating the same skill still makes listeners refill.
        /// </summary>
        public IObservable<(Cont cont, Cont parentCont)> Data = new ReactiveProperty<(Cont cont, Cont parentCont)>();

        private SkillHintInfo _currentInfo;

        private void Start()
        {
            _skillHintInfos.ReactiveValue.Subscribe(delegate (SkillHintInfo info) 
            {
                // The old request is hidden only when the new one differs. An equal request skips
                // the hide and shows again.
                if (_currentInfo != null && !_currentInfo.Equals(info))
                    hide();

                // A null request leaves the state Closed after the hide above. A null with nothing
                // showing changes nothing.
                if (info != null)
                {
                    if (!info.IsDialog)
                        showAsHint(info.Cont, info.ParentCont, info.Mode);
                    else
                        showAsDialog(info.Cont, info.OnOkCallback, info.OnCancelCallback);
                }

                _currentInfo = info;
            });
        }

        private void showAsHint(Cont cont, Cont parentCont, Mode mode)
        {
            CurrentState = State.Hint;
            CurrentMode = mode;

            (Data as ReactiveProperty<(Cont, Cont)>).SetValueAndForceNotify((cont, parentCont));
        }

        private void showAsDialog(Cont cont, Action okCallback, Action cancelCallback)
        {
            CurrentState = State.Dialog;
            // Dialogs always use the next-step mode and never carry a parent skill.
            CurrentMode = Mode.NextStep;
            OnOk = okCallback;
            OnCancel = cancelCallback;

            (Data as ReactiveProperty<(Cont, Cont)>).SetValueAndForceNotify((cont, null));
        }

        /// <summary>
        /// Only the state and callbacks are reset. CurrentMode and Data keep their last values, and
        /// listeners learn of the close by reading CurrentState.
        /// </summary>
        private void hide()
        {
            CurrentState = State.Closed;
            OnOk = null;
            OnCancel = null;
        }
    }
}
