using Prividex.Code.Common.Data.Battle;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects.EffectsEditor {
    /// <summary>
    /// An effect variant of the selected collection; its title is the effect's own.
    /// </summary>
    internal class EffectEntryCompound : AbstractEntryCompound {
        internal AbilityEffectData EffectData { get; private set; }

        internal override string Title {
            get => EffectData.Title;
            set {
                EffectData.Title = value;
                EntryBindings.TextField.text = value;
            }
        }

        internal void SetData(AbilityEffectData effectData) {
            EffectData = effectData;
            Title = effectData.Title;
        }
    }
}
