/*
 * Holds one chip's type, level and sprite plus three UI flags. The flag setters raise their event
 * only on a real change; ChangeChip and the ChipLevel setter raise nothing, so a polling reader
 * such as BattlefieldView's LateUpdate sees those changes. SetData replaces the chip and then
 * raises OnInitialize. Clear resets the data without an event but goes through the flag setters,
 * so listeners hear only about flags that were true.
 */
using System;
using Prividex.Code.Common.Data.Battle;
using Prividex.Code.Common.Interfaces.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield{
    /// <summary>
    /// One cell's chip. It stays in its cell's slot of BattlefieldModel for the whole battle;
    /// a collected or exploded chip is cleared to Empty rather than removed.
    /// </summary>
    internal class ChipModel : ScriptableObject, IChipModel{
        public event Action OnOverStateChange;
        public event Action OnSelectionStateChange;
        public event Action OnPromptChange;
        public event Action OnInitialize;

        private bool prompt;
        private bool isOver;
        private bool isSelected;

        public bool Prompt{
            get => prompt;
            set{
                // Setting Prompt to true twice raises OnPromptChange once.
                if (prompt != value){
                    prompt = value;
                    OnPromptChange?.Invoke();
                }
            }
        }

        public bool IsOver{
            get => isOver;
            set{
                if (isOver != value){
                    isOver = value;
                    OnOverStateChange?.Invoke();
                }
            }
        }

        public bool IsSelected{
            get => isSelected;
            set{
                if (isSelected != value){
                    isSelected = value;
                    OnSelectionStateChange?.Invoke();
                }
            }
        }

        public ChipTypes ChipType { get; private set; }
        public byte ChipLevel { get; set; }
        public string StreamingBattleEffectsUrl { get; set; }
        public Sprite Sprite { get; private set; }

        public void Clear(){
            ChipType = ChipTypes.Empty;
            ChipLevel = 0;
            Sprite = null;
            // These go through the properties so that flags that were set still raise their change
            // events.
            Prompt = false;
            IsOver = false;
            IsSelected = false;
        }

        public void SetData(ChipData chipData, Sprite sprite){
            // The chip is changed before OnInitialize, so handlers read the new type, level and
            // sprite.
            ChangeChip(chipData.Type, sprite, chipData.Level);
            OnInitialize?.Invoke();
        }

        public void ChangeChip(ChipTypes newType, Sprite newSprite, byte newLevel){
            ChipType = newType;
            Sprite = newSprite;
            ChipLevel = newLevel;
        }
    }
}
