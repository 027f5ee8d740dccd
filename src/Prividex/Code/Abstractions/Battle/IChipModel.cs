/*
 * State of one chip on the field: its type, byte level, sprite and effects URL, plus hover,
 * selection and prompt flags, each with its own change event.
 */
using System;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using UnityEngine;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IChipModel
    {
        event Action OnOverStateChange;

        event Action OnSelectionStateChange;

        event Action OnPromptChange;

        event Action OnInitialize;
        bool Prompt { get; set; }
        bool IsOver { get; set; }
        bool IsSelected { get; set; }
        ChipTypes ChipType { get; }
        byte ChipLevel { get; set; }
        string StreamingBattleEffectsUrl { get; set; }
        Sprite Sprite { get; }

        void Clear();

        /// <summary>
        /// SetData fills the chip from ChipData and a sprite, and ChangeChip replaces type, sprite
        /// and level in one call.
        /// </summary>
        void SetData(ChipData chipData, Sprite sprite);

        void ChangeChip(ChipTypes newType, Sprite newSprite, byte newLevel);
    }
}
