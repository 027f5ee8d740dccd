/*
 * Contract for one battle participant: identity, team and level, health, current and maximum mana
 * by kind, avatar, and three indication flags. Main data, nickname, extended data, mana, avatar
 * and indication changes each have their own event. OnManaChangeKostyl additionally carries a
 * single mana kind together with its change amount.
 */
using System;
using System.Collections.Generic;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IOneBattleParticipantModel {
        event Action OnMainDataChange;
        event Action OnNicknameChange;
        event Action OnExtendedDataChange;
        event Action OnManaChange;
        event Action OnAvatarChange;
        event Action OnIndicationChange;

        public delegate void ManaChangeKostyl(ManaKinds manaKind, int change);

        event ManaChangeKostyl OnManaChangeKostyl;

        int UserId { get; }
        string Nickname { get; set; }
        string FailsafeNickname { get; }
        string AvatarName { get; }
        byte TeamId { get; }
        byte Level { get; }
        Boolean IsExtendedClientDataSet { get; }
        int MaximumHealthPoints { get; }
        int CurrentHealthPoints { get; }
        Texture2D AvatarTexture { get; set; }
        String AvatarVideoUrl { get; set; }
        Dictionary<ManaKinds, Int32> CurrentManaPointsByKind { get; }
        Dictionary<ManaKinds, Int32> MaximumManaPointsByKind { get; }

        Boolean IsAvatarIndicated { get; }
        Boolean IsHealthBulbIndicated { get; }
        Boolean IsFirstAbilityIndicated { get; }

        /// <summary>
        /// Sets all three indication flags in one call, matching the avatar, health bulb and first
        /// ability getters.
        /// </summary>
        void SetIndications(Boolean avatar, Boolean healthBulb, Boolean firstAbility);

        /// <summary>
        /// Takes a cost in the same mana-by-kind shape as an ability's ManaPointsByKind.
        /// </summary>
        Boolean IsEnoughManas(Dictionary<ManaKinds, Int32> manaPointsByKind);
    }
}
