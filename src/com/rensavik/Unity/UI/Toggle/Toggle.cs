using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace com.rensavik.Unity.UI.Toggle
{
    /// <summary>
    /// MonoBehavior that implements the toggle functionality of a simple toggle button
    /// </summary>
    [ExecuteAlways]
    public class Toggle : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Optional groupt this <see cref="Toggle"/> belongs to.
        /// </summary>
        [SerializeField]
        private ToggleGroup group;

        /// <summary>
        /// GameObject to be activated when in the On state.
        /// </summary>
        [SerializeField]
        private GameObject stateOn;

        /// <summary>
        /// GameObject to be activated when in the Off state.
        /// </summary>
        [SerializeField]
        private GameObject stateOff;

        /// <summary>
        /// The driving variable, that is the On/Off state of the toggle.
        /// </summary>
        [SerializeField]
        private bool isOn;

        /// <summary>
        /// We need to keep track of the current <see cref="ToggleGroup"/> so we can properly
        /// register and unregister this <see cref="Toggle"/>.
        /// </summary>
        private ToggleGroup currentGroup;

        /// <summary>
        /// We need to keep track of the current status, so we can properly notify and process a value change.
        /// </summary>
        private bool currentIsOn;

        /// <summary>
        /// Event that is fired every time the <see cref="IsOn"/> variable is changed.
        /// </summary>
        public UnityEvent<bool> OnValueChange;

        /// <summary>
        /// Raised before UpdateState and before OnValueChange, so a group can turn other toggles
        /// off before this toggle's listeners hear of the change. Not raised by
        /// SetIsOnInternalFromGroup, which keeps group-driven changes from echoing back into the
        /// group.
        /// </summary>
        internal event Action<Toggle, bool> OnValueChangeInternal;

        /// <summary>
        /// Only a toggle with a group refreshes its objects here; without a group, the objects stay
        /// as they were until a change or OnValidate.
        /// </summary>
        private void Awake()
        {
            // initialize the current known state
            currentIsOn = isOn;

            // if we have a group register ourselves with it
            if (group != null)
            {
                group.RegisterToggle(this);
                currentGroup = group;

                // do what we need to in order to update our state
                UpdateState();
            }
        }

        private void OnValidate()
        {
            // Moves the registration when the group field is edited, so a toggle is never left
            // subscribed to a group it no longer names.
            if (group != currentGroup)
            {
                if (currentGroup != null)
                {
                    currentGroup.UnregisterToggle(this);
                }

                if (group != null)
                {
                    group.RegisterToggle(this);
                }

                currentGroup = group;
            }

            // Assigning isOn through the property raises the change events when an edited value
            // differs from currentIsOn.
            IsOn = isOn;

            // do what we need to in order to update our state
            UpdateState();
        }

        /// <summary>
        /// An interface to the isOn state.
        /// </summary>
        public bool IsOn
        {
            get => currentIsOn;
            set
            {
                // Setting the same value does nothing and raises no events.
                if (value == currentIsOn)
                {
                    return;
                }

                // update the state
                currentIsOn = isOn = value;
                // The group may call SetIsOnInternalFromGroup(true) on this toggle here, so the
                // later UpdateState and OnValueChange read the state the group left, not
                // necessarily the assigned value.
                OnValueChangeInternal?.Invoke(this, isOn);

                // do what we need to in order to update our state
                UpdateState();

                // notify anyone who might be listening
                OnValueChange?.Invoke(currentIsOn);
            }
        }

        /// <summary>
        /// Same as <see cref="IsOn"/>, but does not notify the associated group.
        /// This method is used to set the IsOn value when the change is initiazlized from the group.
        /// </summary>
        internal void SetIsOnInternalFromGroup(bool value)
        {
            // update the state
            if (value == currentIsOn)
            {
                // Repeated false calls from a group sweep do nothing to toggles that are already
                // off.
                return;
            }

            // Both fields are kept equal so a later OnValidate finds no difference and raises
            // nothing.
            currentIsOn = isOn = value;

            // do what we need to in order to update our state
            UpdateState();

            // notify anyone who might be listening
            OnValueChange?.Invoke(currentIsOn);
        }

        /// <inheritdoc />
        public void OnPointerClick(PointerEventData eventData)
        {
            IsOn = !IsOn;
            // The setter has already refreshed the objects when the state changed; this also
            // refreshes them when a group rejects the change.
            UpdateState();
        }

        /// <summary>
        /// The two objects always show opposite states; either one may be unassigned.
        /// </summary>
        private void UpdateState()
        {
            if (stateOn != null)
            {
                stateOn.SetActive(isOn);
            }

            if (stateOff != null)
            {
                stateOff.SetActive(!isOn);
            }
        }
    }
}
