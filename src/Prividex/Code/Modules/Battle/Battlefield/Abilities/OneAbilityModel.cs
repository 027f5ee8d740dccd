/*
 * Holds one ability's data for the battle UI and raises change events that button views can listen
 * to. Most properties are plain storage. CooldownCurrent and Amount raise their event only when
 * the value actually changes, while Texture and IsAbilitysTurn raise theirs on every assignment,
 * even of the same value. HasTargetFlag reads TargetFlags as a bit field.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Interfaces.Battle;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Abilities {
    internal class OneAbilityModel : IOneAbilityModel, IBattleAbilobuffModel {
        private Texture2D texture;
        private bool isAbilitysTurn;
        private int amount;
        public event Action OnTextureChange;
        public event Action OnIsClickableStateChange;
        public event Action OnAmountChange;
        public event Action OnCooldownChange;
        public int Id {
            get;
            set;
        }
        public int EffectId {
            get;
            set;
        }
        public short TargetFlags {
            get;
            set;
        }
        public string Title {
            get;
            set;
        }
        public string Description {
            get;
            set;
        }
        public string ImageName {
            get;
            set;
        }
        public AbilityTypes Type {
            get;
            set;
        }

        public Dictionary<ManaKinds, int> ManaPointsByKind {
            get;
            set;
        }
        /// <summary>
        /// Bit set of the game modes in which the ability is offered. AbilitiesView shows the
        /// button only when this shares a bit with the current mode's value.
        /// </summary>
        public int GameModeBitMask {
            get;
            set;
        }
        public byte CooldownMaximum {
            get;
            set;
        }

        private byte cooldownCurrent;

        public byte CooldownCurrent {
            get => cooldownCurrent;
            set {
                if (cooldownCurrent != value) {
                    cooldownCurrent = value;
                    OnCooldownChange?.Invoke();
                }
            }
        }
        public short CooldownGroup {
            get;
            set;
        }
        /// <summary>
        /// AbilitiesView hides the button of a non-spell ability once this reaches 0.
        /// </summary>
        public int Amount {
            get => amount;
            set {
                if (amount != value) {
                    amount = value;
                    OnAmountChange?.Invoke();
                }
            }
        }
        public Texture2D Texture {
            get => texture;
            set {
                texture = value;
                OnTextureChange?.Invoke();
            }
        }
        public bool IsAbilitysTurn {
            get => isAbilitysTurn;
            set {
                isAbilitysTurn = value;
                OnIsClickableStateChange?.Invoke();
            }
        }
        /// <summary>
        /// True only if every bit of targetFlag is set in TargetFlags. With TargetFlags 5 (binary
        /// 101), a flag of 4 gives true and a flag of 6 gives false; a flag of 0 always gives true.
        /// </summary>
        public bool HasTargetFlag(AbilityTargetFlags targetFlag) {
            return (TargetFlags & (int)targetFlag) == (int)targetFlag;
        }
        public AbilityEffectData EffectData {
            get;
            set;
        }
        /// <summary>
        /// Primary key when AbilitiesView orders buttons, with Id breaking ties.
        /// </summary>
        public byte SortIndex {
            get;
            set;
        }
    }
}
