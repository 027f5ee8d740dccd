/*
 * Holds a player's parsed data and textures as plain properties. Outside code reads these
 * properties and listens to the events. Populate rewrites every parsed field from one XDocument
 * and keeps the whole document in RawData. The Set* methods are fed separately, after each image
 * load, with a texture, a video url or nulls, and each raises only its own event. Populate and the
 * setters are independent, so a texture can arrive before or after the data that named it.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Prividex.Code.Common.EnumsAndConstants;
using UnityEngine;

namespace Prividex.Code.Modules.MainModule
{
    /// <summary>
    /// The signed-in player as the player data script gives it (root/user_info), with the avatar, clan,
    /// rank and account frame textures, which arrive apart and raise their own events. Both copies of
    /// the contract are implemented, as their members are the same.
    /// </summary>
    internal class PlayerModel : Common.Interfaces.PlayerData.IPlayerModel, Common.Abstractions.PlayerData.IPlayerModel
    {
        /// <summary>
        /// Health and level events fire only from Populate, and only when the new value differs
        /// from the one before the call.
        /// </summary>
        public event Action OnCurrentHealthChange;
        public event Action OnPopulated;
        public event Action OnAllChanged;
        public event Action OnLevelChanged;
        public event Action OnAvatarChange;
        public event Action OnAccountFrameTextureChange;
        public event Action OnClanTextureChange;
        public event Action OnCombatAvatarChange;
        public event Action OnRankTextureChange;

        /// <summary>
        /// The whole document is kept so readers can reach elements that are not parsed into
        /// properties here.
        /// </summary>
        public XDocument RawData { get; private set; }
        public long CoinsTotal { get; private set; }
        public long TeethTotal { get; private set; }
        public decimal PremiumMoney { get; private set; }
        public long ArticuleMoney { get; private set; }
        public string CombatAvatarImageName { get; private set; }
        public Texture2D AvatarTexture { get; private set; }
        public Texture2D AccountFrameTexture { get; private set; }
        /// <summary>
        /// When fed by the current-player provider, a video path sets this url with a null texture,
        /// and an image sets the texture with a null url.
        /// </summary>
        public string AvatarVideoUrl { get; private set; }
        public Texture2D CombatAvatarTexture { get; private set; }
        public string CombatAvatarVideoUrl { get; private set; }
        public Texture2D ClanTexture { get; private set; }
        public Texture2D RankTexture { get; private set; }
        public int MaximumValor { get; private set; }
        public int CurrentValor { get; private set; }
        public int MaximumExperience { get; private set; }
        public int CurrentExperience { get; private set; }
        public int CurrentHealth { get; private set; }
        public int MaximumHealth { get; private set; }
        public string Nickname { get; private set; }
        public int ClanId { get; private set; }
        public string ClanName { get; private set; }
        public string ClanImagePath { get; private set; }
        public string RankName { get; private set; }
        public Races Race { get; private set; }
        public int Level { get; private set; }
        public long PlayerId { get; private set; }
        public bool IsPopulated { get; private set; }

        /// <summary>
        /// These two are paths the provider loads into textures, so they are internal and not part
        /// of either contract.
        /// </summary>
        internal string AvatarImageName { get; private set; }
        internal string RankImagePath { get; private set; }

        /// <summary>
        /// Fills the model from the document. OnPopulated comes the first time, the health and level
        /// events when those changed, then OnAllChanged every time. A missing number reads as 0.
        /// </summary>
        internal void Populate(XDocument data)
        {
            var info = data.Root?.Element("user_info");
            // Text is null when user_info or the named element is missing. Number then falls back
            // to 0 on that null.
            string Text(string name) => info?.Element(name)?.Value;
            // Integer style with the invariant culture accepts surrounding spaces and a sign, so "
            // -5 " gives -5. "12.5" or "1,200" fails and gives 0.
            long Number(string name) => long.TryParse(Text(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;

            // Captured before any field is overwritten. On the first call both are 0, so a first
            // level of 5 fires OnLevelChanged, but a first health of 0 does not fire
            // OnCurrentHealthChange.
            var healthWas = CurrentHealth;
            var levelWas = Level;
            RawData = data;
            PlayerId = Number("user_id");
            Nickname = Text("name");
            Race = (Races)Number("race");
            Level = (int)Number("level");
            CurrentHealth = (int)Number("hp_cur");
            MaximumHealth = (int)Number("hp_max");
            CurrentExperience = (int)Number("exp_cur");
            MaximumExperience = (int)Number("exp_max");
            CurrentValor = (int)Number("valor_cur");
            MaximumValor = (int)Number("valor_max");
            CoinsTotal = Number("user_money");
            // Number style allows a decimal point and thousands separators, so "1,200.50" gives
            // 1200.50. Unparsable text gives 0.
            PremiumMoney = decimal.TryParse(Text("user_money_real"), NumberStyles.Number, CultureInfo.InvariantCulture, out var premium) ? premium : 0;
            TeethTotal = Number("user_money_teeth");
            ArticuleMoney = Number("art_coin_count");
            ClanId = (int)Number("clanId");
            ClanName = Text("clan");
            ClanImagePath = Text("clan_icon");
            RankName = Text("rank");
            RankImagePath = Text("rank_icon");
            AvatarImageName = Text("avatar");
            CombatAvatarImageName = Text("combat_avatar");

            // IsPopulated is never reset, so OnPopulated fires once per model instance however
            // often Populate runs.
            if (!IsPopulated)
            {
                IsPopulated = true;
                OnPopulated?.Invoke();
            }
            // The events fire after every field is set, so handlers see a complete state. The
            // order is OnPopulated first, then health and level, then OnAllChanged.
            if (CurrentHealth != healthWas) OnCurrentHealthChange?.Invoke();
            if (Level != levelWas) OnLevelChanged?.Invoke();
            OnAllChanged?.Invoke();
        }

        internal void SetAvatar(Texture2D texture, string videoUrl)
        {
            AvatarTexture = texture;
            AvatarVideoUrl = videoUrl;
            OnAvatarChange?.Invoke();
        }

        internal void SetCombatAvatar(Texture2D texture, string videoUrl)
        {
            CombatAvatarTexture = texture;
            CombatAvatarVideoUrl = videoUrl;
            OnCombatAvatarChange?.Invoke();
        }

        /// <summary>
        /// The unused string keeps the Action&lt;Texture2D, string&gt; shape shared with the avatar
        /// setters, so one loader callback type serves all five.
        /// </summary>
        internal void SetClanTexture(Texture2D texture, string _)
        {
            ClanTexture = texture;
            OnClanTextureChange?.Invoke();
        }

        internal void SetRankTexture(Texture2D texture, string _)
        {
            RankTexture = texture;
            OnRankTextureChange?.Invoke();
        }

        internal void SetAccountFrameTexture(Texture2D texture, string _)
        {
            AccountFrameTexture = texture;
            OnAccountFrameTextureChange?.Invoke();
        }
    }
}
