/*
 * Read-only player model with change events. It holds money totals; textures and video URLs for
 * the avatar, frame, clan and rank; valor, experience and health; identity and clan fields; and
 * the raw XDocument. IsPopulated and OnPopulated tell callers when the data is in place.
 */
using System;
using System.Xml.Linq;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Abstractions.PlayerData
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
        /// PremiumMoney is a decimal, while the other three totals are long integers.
        /// </summary>
        decimal PremiumMoney { get; }
        long ArticuleMoney { get; }

	    string CombatAvatarImageName { get; }

	    UnityEngine.Texture2D AvatarTexture { get; }
	    UnityEngine.Texture2D AccountFrameTexture { get; }
	    string AvatarVideoUrl { get; }
	    UnityEngine.Texture2D CombatAvatarTexture { get;  }
	    string CombatAvatarVideoUrl { get;  }
	    UnityEngine.Texture2D ClanTexture { get; }
	    UnityEngine.Texture2D RankTexture { get; }
        
        int MaximumValor { get; }
        int CurrentValor { get; }
        int MaximumExperience { get; }
        int CurrentExperience { get; }
        /// <summary>
        /// Health, valor and experience each come as a current and maximum int pair, and only
        /// health has its own change event.
        /// </summary>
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
        bool IsPopulated { get; }
    }
}
