using System;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects.EffectsEditor {
    /// <summary>
    /// One line of the collections or effects list, made on an entry prefab: shows its title and
    /// reports a click on its button.
    /// </summary>
    internal abstract class AbstractEntryCompound : MonoBehaviour {
        internal event Action<AbstractEntryCompound> OnClick;

        protected EffectsEditorEntryBindings EntryBindings { get; private set; }

        internal abstract string Title { get; set; }

        private void Awake() {
            EntryBindings = GetComponent<EffectsEditorEntryBindings>();
            EntryBindings.Button.onClick.AddListener(() => OnClick?.Invoke(this));
        }
    }
}
