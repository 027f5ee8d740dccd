/*
 * Keeps each battle participant's abilities and updates their charges and cooldowns as they are
 * used. SetAbilitiesDatasForParticipant builds OneAbilityModel objects from AbilityData and stores
 * the same instances in two indexes: a flat list per participant and lists grouped by EffectId per
 * participant. UseAbility spends a charge, drops spent abilities from both indexes and restarts
 * cooldowns for the whole group. DecrementCooldowns counts cooldowns down. Listeners learn of
 * changes through the two events. Both dictionaries exist only after OnEnable has run.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using UnityEngine;
namespace Prividex.Code.Modules.Battle.Battlefield.Abilities {
    internal class AbilitiesModel : ScriptableObject, IBattleAbilitiesModel {
        /// <summary>
        /// Flat list of a participant's abilities, in the order the data arrived; shares instances
        /// with the grouped index.
        /// </summary>
        private Dictionary<int, List<OneAbilityModel>> participantIdToAbilities;
        /// <summary>
        /// Participant id to EffectId to the abilities with that EffectId; both indexes must be
        /// updated together when abilities are added or removed.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<OneAbilityModel>>> participantToArticuleToAbilities;

        internal delegate void AbilitiesSetForParticipant(int participantId);

        internal delegate void AbilityRemoved(int participantId, OneAbilityModel abilityModel);

        internal event AbilitiesSetForParticipant OnAbilitiesSetForParticipant;
        internal event AbilityRemoved OnAbilityRemoved;


        /// <summary>
        /// Unity calls this when the asset is loaded or created, so the dictionaries are ready
        /// before any other member runs; the assertions elsewhere catch use before that.
        /// </summary>
        protected void OnEnable() {
            participantIdToAbilities = new Dictionary<int, List<OneAbilityModel>>();
            participantToArticuleToAbilities = new Dictionary<int, Dictionary<int, List<OneAbilityModel>>>();
        }

        internal void Clear() {
            MyAssert.IsNotNull(participantIdToAbilities, "AbilitiesModel, Clear, participantIdToAbilities");
            MyAssert.IsNotNull(participantToArticuleToAbilities, "AbilitiesModel, Clear, participantToArticuleToAbilities");
            participantIdToAbilities.Clear();
            participantToArticuleToAbilities.Clear();
        }

        /// <summary>
        /// Copies into a new list, so callers can change the result without touching the stored
        /// abilities.
        /// </summary>
        public List<IOneAbilityModel> GetIAbilitiesOfParticipant(int participantId) {
            return new List<IOneAbilityModel>(GetAbilitiesOfParticipant(participantId));
        }

        /// <summary>
        /// For a known participant this returns the stored list itself, so changes to it change the
        /// model; an unknown id gets a fresh empty list that is not stored.
        /// </summary>
        internal List<OneAbilityModel> GetAbilitiesOfParticipant(int participantId) {
            MyAssert.IsNotNull(participantIdToAbilities, "AbilitiesModel, GetAbilitiesOfParticipant, participantIdToAbilities");

            participantIdToAbilities.TryGetValue(participantId, out var abilitiesModels);
            return abilitiesModels ?? new List<OneAbilityModel>();
        }

        internal void SetAbilitiesDatasForParticipant(int participantId, List<AbilityData> abilityDatas, bool isAbilitiesTurn) {
            MyAssert.IsNotNull(participantIdToAbilities, "AbilitiesModel, SetAbilitiesDatasForParticipant, participantIdToAbilities");
            // Remove then Add replaces any earlier set for this participant in full rather than
            // merging; Remove is a no-op for a new id.
            participantIdToAbilities.Remove(participantId);
            participantIdToAbilities.Add(participantId, new List<OneAbilityModel>());


            MyAssert.IsNotNull(participantToArticuleToAbilities, "AbilitiesModel, SetAbilitiesDatasForParticipant, participantToArticuleToAbilities");
            participantToArticuleToAbilities.Remove(participantId);
            participantToArticuleToAbilities.Add(participantId, new Dictionary<int, List<OneAbilityModel>>());


            MyAssert.IsNotNull(abilityDatas, "AbilitiesModel, SetAbilitiesDatasForParticipant, abilityDatas");
            foreach (var abilityData in abilityDatas) {
                MyAssert.IsNotNull(abilityData, "AbilitiesModel, SetAbilitiesDatasForParticipant, abilityData");
                var abilityModel = new OneAbilityModel();
                MyAssert.IsNotNull(abilityModel, "AbilitiesModel, SetAbilitiesDatasForParticipant, abilityModel");
                abilityModel.Id = abilityData.Id;
                abilityModel.EffectId = abilityData.EffectId;
                abilityModel.Type = abilityData.Type;
                abilityModel.IsAbilitysTurn = isAbilitiesTurn;
                abilityModel.TargetFlags = abilityData.ManualTargetFlags;
                abilityModel.GameModeBitMask = abilityData.GameModesBitMask;
                abilityModel.Amount = abilityData.Amount;
                abilityModel.SortIndex = abilityData.SortIndex;
                abilityModel.CooldownGroup = abilityData.CooldownGroup;
                abilityModel.CooldownCurrent = abilityData.CooldownCurrent;
                abilityModel.CooldownMaximum = abilityData.CooldownMaximum;
                abilityModel.Title = abilityData.Title;
                abilityModel.Description = abilityData.Description;
                abilityModel.ImageName = abilityData.ImageName;
                abilityModel.EffectData = abilityData.EffectData;

                // A null mana table leaves the model's own ManaPointsByKind untouched; otherwise a
                // copy is stored, so later changes to the data's dictionary do not reach the
                // model.
                if (abilityData.ManaPointsByKind != null) {
                    abilityModel.ManaPointsByKind = new Dictionary<ManaKinds, int>(abilityData.ManaPointsByKind);
                }

                MyAssert.IsTrue(participantIdToAbilities.ContainsKey(participantId), "AbilitiesModel, SetAbilitiesDatasForParticipant, participantIdToAbilities");
                participantIdToAbilities[participantId].Add(abilityModel);

                MyAssert.IsTrue(participantToArticuleToAbilities.ContainsKey(participantId), "AbilitiesModel, SetAbilitiesDatasForParticipant, participantToArticuleToAbilities");
                // Groups by EffectId, creating the list on the first ability with a given
                // EffectId; two abilities with EffectId 5 share one list.
                participantToArticuleToAbilities[participantId].TryGetValue(abilityData.EffectId, out var abilityModels);
                if (abilityModels == null) {
                    MyAssert.IsTrue(participantToArticuleToAbilities.ContainsKey(participantId), "AbilitiesModel, SetAbilitiesDatasForParticipant, participantToArticuleToAbilities");
                    participantToArticuleToAbilities[participantId].Add(abilityData.EffectId, abilityModels = new List<OneAbilityModel>());
                }

                abilityModels.Add(abilityModel);
            }

            // Fires once after both indexes are complete, even when abilityDatas was empty.
            OnAbilitiesSetForParticipant?.Invoke(participantId);
        }

        /// <summary>
        /// The articuleId is matched against the EffectId keys built in
        /// SetAbilitiesDatasForParticipant. A found list is the stored one; a missing participant
        /// or id yields a new empty list.
        /// </summary>
        internal List<OneAbilityModel> GetAbilitiesModelsByParticipantAndArticuleId(int participantId, int articuleId) {
            MyAssert.IsNotNull(participantToArticuleToAbilities, "AbilitiesModel, GetAbilitiesModelsByParticipantAndArticuleId, participantToArticuleToAbilities");

            participantToArticuleToAbilities.TryGetValue(participantId, out var articuleIdToAbilityModels);
            if (articuleIdToAbilityModels == null) {
                return new List<OneAbilityModel>();
            }

            articuleIdToAbilityModels.TryGetValue(articuleId, out var abilityModels);


            return abilityModels ?? new List<OneAbilityModel>();
        }

        /// <summary>
        /// An unknown participant is ignored; otherwise every stored ability gets the same flag.
        /// </summary>
        internal void SetParticipantAbilitiesTurn(int participantId, bool isAbilitiesTurn) {
            MyAssert.IsNotNull(participantIdToAbilities, "AbilitiesModel, SetParticipantAbilitiesTurn, participantIdToAbilities");
            participantIdToAbilities.TryGetValue(participantId, out var abilitiesModels);

            if (abilitiesModels != null) {
                foreach (var oneAbilityModel in abilitiesModels) {
                    MyAssert.IsNotNull(oneAbilityModel, "AbilitiesModel, SetParticipantAbilitiesTurn, oneAbilityModel");
                    oneAbilityModel.IsAbilitysTurn = isAbilitiesTurn;
                }
            }
        }

        /// <summary>
        /// An unknown participant or ability id does nothing.
        /// </summary>
        internal void UseAbility(int participantId, int abilityId) {
            MyAssert.IsNotNull(participantIdToAbilities, "AbilitiesModel, UseAbility, participantIdToAbilities");
            if (participantIdToAbilities.ContainsKey(participantId)) {
                var abilitiesModels = participantIdToAbilities[participantId];
                MyAssert.IsNotNull(abilitiesModels, "AbilitiesModel, UseAbility, abilitiesModels");


                // Snapshot taken before any removal, so the cooldown loop below still reaches the
                // used ability after it has left the stored list.
                var previousAbilitiesModels = abilitiesModels.ToList();

                var abilityModel = previousAbilitiesModels.Find(abilityModel => abilityModel.Id == abilityId);

                if (abilityModel != null) {
                    var cooldownGroup = abilityModel.CooldownGroup;

                    // An Amount of 0 or below is never decremented or removed here. With Amount 1
                    // it drops to 0 and the ability is removed; with Amount 3 it becomes 2 and
                    // stays.
                    if (abilityModel.Amount > 0) {
                        abilityModel.Amount--;
                        // The ability is removed from the per-participant list and from the
                        // per-effect grouping.
                        if (abilityModel.Amount <= 0) {
                            abilitiesModels.Remove(abilityModel);
                            participantToArticuleToAbilities[participantId][abilityModel.EffectId].Remove(abilityModel);

                            // Raised only after the ability is gone from both indexes, so
                            // listeners see the updated state.
                            OnAbilityRemoved?.Invoke(participantId, abilityModel);
                        }
                    }

                    // Cooldown group 0 restarts nothing. Any other group sets CooldownCurrent to
                    // CooldownMaximum for each ability in that group, the used one included. An
                    // ability with CooldownMaximum 0 keeps its current value.
                    if (cooldownGroup != 0) {
                        foreach (var otherAbilityModel in previousAbilitiesModels) {
                            MyAssert.IsNotNull(otherAbilityModel, "AbilitiesModel, UseAbility, abilityModel");
                            if (otherAbilityModel.CooldownGroup == cooldownGroup) {
                                if (otherAbilityModel.CooldownMaximum > 0) {
                                    otherAbilityModel.CooldownCurrent = otherAbilityModel.CooldownMaximum;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An unknown participant is ignored. Each call lowers every positive cooldown by one, so a
        /// cooldown of 2 reaches 0 after two calls and then stays there.
        /// </summary>
        internal void DecrementCooldowns(int participantId) {
            MyAssert.IsNotNull(participantIdToAbilities, "AbilitiesModel, DecrementCooldowns, participantIdToAbilities");
            if (participantIdToAbilities.ContainsKey(participantId)) {
                foreach (var abilityModel in participantIdToAbilities[participantId]) {
                    MyAssert.IsNotNull(abilityModel, "AbilitiesModel, DecrementCooldowns, abilityModel");

                    // A value of 0xFF is left unchanged, as is any value of 0 or below.
                    if (abilityModel.CooldownCurrent > 0 && abilityModel.CooldownCurrent != 0xFF) {
                        abilityModel.CooldownCurrent--;
                    }
                }
            }
        }
    }
}
