/*
 * Read-only player model with change events. It covers money totals, textures and video URLs for
 * the avatar, combat avatar, account frame, clan and rank, and current and maximum pairs for
 * valor, experience and health. It also holds identity data such as nickname, clan, rank, race,
 * level and id, plus the raw XDocument. IsPopulated together with OnPopulated shows whether data
 * has been filled in. OnAllChanged, OnLevelChanged, OnCurrentHealthChange and the texture events
 * report narrower updates.
 */
using System;
using System.Xml.Linq;
using Prividex.Code.Common.EnumsAndConstants;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.PlayerData
{
    public interface IPlayerModel
    {
        event Action OnCurrentHealthChange;

        event Action OnPopulated;

        event Action OnAllChanged;
        
        event Action OnLevelChanged;

        event Action OnAvatarChange;

        event Action OnAccountFrameTextureChange;

        event Action OnClanTextureChange;
        
        event Action OnCombatAvatarChange;

        event Action OnRankTextureChange;
                
        XDocument RawData { get; }
        
        long CoinsTotal { get; }
        
        long TeethTotal { get; }
        
        /// <summary>
        /// PremiumMoney is a decimal, so it can hold fractional amounts; the other money totals are
        /// whole long values.
        /// </summary>
        decimal PremiumMoney { get; }

        long ArticuleMoney { get; }
        
        string CombatAvatarImageName { get; }
        
        Texture2D AvatarTexture { get; }
        
        Texture2D AccountFrameTexture { get; }

        string AvatarVideoUrl { get; }
        
        Texture2D CombatAvatarTexture { get; }

        string CombatAvatarVideoUrl { get; }

        Texture2D ClanTexture { get; }

        Texture2D RankTexture { get; }

        int MaximumValor { get; }

        int CurrentValor { get; }
        
        int MaximumExperience { get; }

        int CurrentExperience { get; }

        int CurrentHealth { get; }

        int MaximumHealth { get; }

        string Nickname { get; }
        
        int ClanId { get; }
        
        string ClanName { get; }

        string ClanImagePath { get; }

        string RankName { get; }

        Races Race { get; }

        int Level { get; }

        long PlayerId { get; }

        /// <summary>
        /// Pairs with OnPopulated: while this is false, the other values are not yet filled in.
        /// </summary>
        bool IsPopulated { get; }
    }
}
