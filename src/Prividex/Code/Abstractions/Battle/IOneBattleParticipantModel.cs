/*
 * One battle participant: user id, nickname with a failsafe version, avatar, team, level, health,
 * and mana per kind as separate current and maximum dictionaries. Three indication flags are set
 * together through SetIndications. Events report main, nickname, extended data, mana, avatar and
 * indication changes.
 */
using System;
using System.Collections.Generic;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using UnityEngine;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IOneBattleParticipantModel
    {
        int UserId { get; }
        string Nickname { get; set; }
        string FailsafeNickname { get; }
        string AvatarName { get; }
        byte TeamId { get; }
        byte Level { get; }
        bool IsExtendedClientDataSet { get; }
        int MaximumHealthPoints { get; }
        int CurrentHealthPoints { get; }
        Texture2D AvatarTexture { get; set; }
        string AvatarVideoUrl { get; set; }
        Dictionary<ManaKinds, int> CurrentManaPointsByKind { get; }
        Dictionary<ManaKinds, int> MaximumManaPointsByKind { get; }
        /// <summary>
        /// Read-only flags that SetIndications sets in one call; OnIndicationChange is their event.
        /// </summary>
        bool IsAvatarIndicated { get; }

        bool IsHealthBulbIndicated { get; }

        bool IsFirstAbilityIndicated { get; }

        void SetIndications(bool avatar, bool healthBulb, bool firstAbility);

        event Action OnMainDataChange;
        event Action OnNicknameChange;
        event Action OnExtendedDataChange;
        event Action OnManaChange;
        event Action OnAvatarChange;
        event Action OnIndicationChange; 
        
        /// <summary>
        /// Checks a dictionary of required mana per kind, such as an ability's ManaPointsByKind,
        /// against this participant.
        /// </summary>
        bool IsEnoughManas(Dictionary<ManaKinds, int> manaPointsByKind);
        
        /// <summary>
        /// Nested delegate type passing a mana kind and an int change, used by OnManaChangeKostyl.
        /// </summary>
        delegate void ManaChangeKostyl(ManaKinds manaKind, int change);
        
        event ManaChangeKostyl OnManaChangeKostyl;

    }
}
