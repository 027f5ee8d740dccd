/*
 * Wraps an AbilityEffectsCollection as a list entry. Setting Collection shows its title, and Title
 * writes through to both the collection and the label. ArticuleIds and GetEffectDatas read or
 * replace the lists held by the collection.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects.EffectsEditor {
    /// <summary>
    /// An effects collection: its title and the ability articules it serves are the collection's
    /// own.
    /// </summary>
    internal class EffectsCollectionEntryCompound : AbstractEntryCompound {
        private AbilityEffectsCollection collection;

        /// <summary>
        /// Title, ArticuleIds and GetEffectDatas all read through this, so it must be set first.
        /// Its setter writes to EntryBindings, which is only filled in Awake.
        /// </summary>
        internal AbilityEffectsCollection Collection {
            get => collection;
            set {
                collection = value;
                EntryBindings.TextField.text = value.Title;
            }
        }

        internal override string Title {
            get => Collection.Title;
            set {
                Collection.Title = value;
                EntryBindings.TextField.text = value;
            }
        }

        internal List<int> ArticuleIds {
            get => Collection.ArticuleIds;
            set => Collection.ArticuleIds = value;
        }

        internal List<AbilityEffectData> GetEffectDatas() => Collection.EffectDatas;
    }
}
