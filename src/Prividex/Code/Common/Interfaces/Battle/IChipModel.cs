/*
 * Contract for one grid chip: its type, level and sprite, plus hover, selection and prompt flags,
 * each with its own change event. SetData loads chip data with a sprite, ChangeChip replaces type,
 * sprite and level in one call, and Clear resets the chip.
 */
using System;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IChipModel {
        event Action OnOverStateChange;
        event Action OnSelectionStateChange;
        event Action OnPromptChange;
        event Action OnInitialize;
        
        Boolean Prompt { get; set; }
        Boolean IsOver { get; set; }
        Boolean IsSelected { get; set; }
        ChipTypes ChipType { get; }
        Byte ChipLevel { get; set; }
        String StreamingBattleEffectsUrl { get; set; }

        Sprite Sprite { get; }
        void Clear();
        void SetData(ChipData chipData, Sprite sprite);
        void ChangeChip(ChipTypes newType, Sprite newSprite, Byte newLevel);
    }
}
