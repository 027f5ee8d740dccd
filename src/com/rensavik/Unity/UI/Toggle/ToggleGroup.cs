using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.rensavik.Unity.UI.Toggle
{
    /// <summary>
    /// MonoBehavior that implements the mutual behavior of a <see cref="Toggle"/> group
    /// </summary>
    [ExecuteAlways]
    public class ToggleGroup : MonoBehaviour
    {
        /// <summary>
        /// Allow multiple choice in this group
        /// </summary>
        [SerializeField]
        private bool allowMultipleChoice;

        /// <summary>
        /// Allow no choice in this group
        /// </summary>
        [SerializeField]
        private bool allowNoChoice;

        /// <summary>
        /// A list of registered toggles to this group
        /// </summary>
        public List<Toggle> Toggles { get; private set; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (toggle == null)
            {
                Debug.LogError("Parameter 'toggle' must be non null. Not fatal.");
                return;
            }

            // initialize the list if we need to
            Toggles ??= new List<Toggle>();

            // check if this toggle has not already been registered
            if (!Toggles.Contains(toggle))
            {
                // register the toggle
                Toggles.Add(toggle);

                // A toggle that registers while on wins: toggles registered earlier are turned
                // off, without their group events.
                if (toggle.IsOn && !allowMultipleChoice)
                {
                    // if this toggle is on and multiple choice is not allowed, turn off all toggles except this one
                    Toggles.FindAll(toggle1 => toggle1 != toggle).ForEach(toggle1 => toggle1.SetIsOnInternalFromGroup(false));
                }

                // listen to toggles value changes
                toggle.OnValueChangeInternal += HandleToggleValueChangeInternal;
            }
        }

        /// <summary>
        /// This runs after the toggle's state has been stored, so it reads the new state from the
        /// toggle and not from value.
        /// </summary>
        private void HandleToggleValueChangeInternal(Toggle toggle, bool value)
        {
            // With allowNoChoice off, turning off the only toggle that is on is reverted at once, so
            // clicking the only on toggle keeps it on.
            if (toggle.IsOn == false)
            {
                if (allowNoChoice || (allowMultipleChoice && Toggles.Exists(toggle1 => toggle1 != toggle && toggle1.IsOn)))
                {
                    return;
                }

                // sorry, you cannot be off, try again
                toggle.SetIsOnInternalFromGroup(true);

                return;
            }

            if (allowMultipleChoice)
            {
                return;
            }

            // turn off all toggles except this one
            Toggles.ForEach(toggle1 =>
                            {
                                if (toggle1 != toggle)
                                {
                                    toggle1.SetIsOnInternalFromGroup(false);
                                }
                            });
        }

        /// <summary>
        /// Removing a toggle that is not registered, or when no list exists, changes nothing.
        /// </summary>
        internal void UnregisterToggle(Toggle toggle)
        {
            toggle.OnValueChangeInternal -= HandleToggleValueChangeInternal;
            Toggles?.Remove(toggle);
        }
    }
}
