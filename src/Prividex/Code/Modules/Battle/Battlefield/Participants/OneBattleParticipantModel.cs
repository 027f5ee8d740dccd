/*
 * Holds the client-side state of one battle participant and reports each kind of change through
 * its own event. SetMainData fills identity, level and health without raising OnMainDataChange,
 * while ProcessMainChange and ZatychkaZeroHealthPoints update health and do raise it. Mana exists
 * only after SetExtendedData copies the two per-kind dictionaries. ProcessDetailedStateChange
 * edits those copies and is ignored until then, and IsEnoughManas checks a cost against the
 * current one.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using UnityEngine;


namespace Prividex.Code.Modules.Battle.Battlefield.Participants
{
    internal class OneBattleParticipantModel: IOneBattleParticipantModel
    {
        /// <summary>
        /// False until SetExtendedData runs, and never reset afterwards.
        /// </summary>
        public bool                                IsExtendedClientDataSet                    { get;  private set; }
        public int                                 MaximumHealthPoints                        { get;  private set; }
        public int                                 CurrentHealthPoints                        { get;  private set; }
        public byte                                Level                                      { get;  private set; }
        public string                              FailsafeNickname                           { get;  private set; }
        public string                              AvatarName                                 { get;  private set; }
        public bool                                IsAvatarIndicated                          { get;  private set; }
        public bool                                IsHealthBulbIndicated                      { get;  private set; }
        public bool                                IsFirstAbilityIndicated                    { get;  private set; }
        public byte                                TeamId                                     { get;  private set; }
        public int                                 UserId                                     { get;  private set; }
        
        /// <summary>
        /// Both stay null until SetExtendedData, which replaces them wholesale rather than merging.
        /// </summary>
        public Dictionary<ManaKinds, int>          CurrentManaPointsByKind                    { get;  private set; }
        public Dictionary<ManaKinds, int>          MaximumManaPointsByKind                    { get;  private set; }
        
        Texture2D                                  avatarTexture;
        string                                     avatarVideoUrl;
        string                                     nickname;

        
        public event Action                        OnMainDataChange;
        public event Action                        OnNicknameChange;
        public event Action                        OnExtendedDataChange;
        public event Action                        OnManaChange;
        public event Action                        OnAvatarChange;
        public event Action                        OnIndicationChange;
        public event IOneBattleParticipantModel.ManaChangeKostyl OnManaChangeKostyl;
        
        
        //---------------------------------------------------------
        
        
        public string Nickname
        {
            get => nickname;
            set
            {
                nickname = value;
                // Raised on every assignment, even when the value is unchanged.
                OnNicknameChange?.Invoke();
            }
        }


        /// <summary>
        /// Sets all three flags together and raises OnIndicationChange even when none changed.
        /// </summary>
        public void SetIndications(bool avatar, bool healthBulb, bool firstAbility)
        {
            IsAvatarIndicated = avatar;
            IsHealthBulbIndicated = healthBulb;
            IsFirstAbilityIndicated = firstAbility;
            OnIndicationChange?.Invoke();
        }


        public Texture2D AvatarTexture
        {
            get => avatarTexture;
            set
            {
                // Assigning the same value returns early, so OnAvatarChange fires only on a real
                // change; AvatarVideoUrl shares that event.
                if (value == avatarTexture)
                {
                    return;
                }

                avatarTexture = value;
                OnAvatarChange?.Invoke();
            }
        }


        public string AvatarVideoUrl
        {
            get => avatarVideoUrl;
            set
            {
                if (value == avatarVideoUrl)
                {
                    return;
                }

                avatarVideoUrl = value;
                OnAvatarChange?.Invoke();
            }
        }


        //---------------------------------------------------------


        internal void SetMainData(MainClientData mainClientData)
        {
            // Sets the nickname to the failsafe value through the Nickname setter, so
            // OnNicknameChange fires here while OnMainDataChange does not.
            MyAssert.IsNotNull(mainClientData, "OneBattleParticipantModel, SetMainData, mainClientData");

            UserId               = mainClientData.UserId;
            TeamId               = mainClientData.TeamId;
            FailsafeNickname     = mainClientData.FailsafeNickname;
            Nickname             = mainClientData.FailsafeNickname;
            Level                = mainClientData.Level;
            
            CurrentHealthPoints  = mainClientData.CurrentHealthPoints;
            MaximumHealthPoints  = mainClientData.MaximumHealthPoints;
        }


        /// <summary>
        /// Later main-data updates take only the two health values; identity, team and level stay
        /// as SetMainData left them.
        /// </summary>
        internal void ProcessMainChange(MainClientData mainClientData)
        {
            MyAssert.IsNotNull(mainClientData, "OneBattleParticipantModel, ProcessMainChange, mainClientData");

            CurrentHealthPoints  = mainClientData.CurrentHealthPoints;
            MaximumHealthPoints  = mainClientData.MaximumHealthPoints;
            
            OnMainDataChange?.Invoke();
        }


        internal void SetExtendedData(ExtendedClientData extendedClientData)
        {
            MyAssert.IsNotNull(extendedClientData, "OneBattleParticipantModel, SetExtendedData, extendedClientData");
            
            CurrentHealthPoints              = extendedClientData.CurrentHealthPoints;
            MaximumHealthPoints              = extendedClientData.MaximumHealthPoints;
            AvatarName                       = extendedClientData.AvatarName;
            IsExtendedClientDataSet          = true;

            MyAssert.IsNotNull(extendedClientData.CurrentManaPointsByKind, "OneBattleParticipantModel, SetExtendedData, CurrentManaPointsByKind");
            MyAssert.IsNotNull(extendedClientData.MaximumManaPointsByKind, "OneBattleParticipantModel, SetExtendedData, MaximumManaPointsByKind");
            
            // Copies the dictionaries so the per-kind edits in ProcessDetailedStateChange never
            // write into the incoming data's own dictionaries.
            CurrentManaPointsByKind          = new Dictionary<ManaKinds, int>(extendedClientData.CurrentManaPointsByKind);
            MaximumManaPointsByKind          = new Dictionary<ManaKinds, int>(extendedClientData.MaximumManaPointsByKind);
            
            // Raised only after every field is set, extended data first, then mana.
            OnExtendedDataChange?.Invoke();
            OnManaChange?.Invoke();
        }


        internal void ProcessDetailedStateChange(ChangeStateDetailsData stateChange)
        {
            // Changes arriving before extended data are dropped, not queued, since the
            // dictionaries they would edit are still null.
            if (!IsExtendedClientDataSet)
            {
                return;
            }
            
            MyAssert.IsNotNull(stateChange, "OneBattleParticipantModel, ProcessDetailedStateChange, stateChange");
            
            foreach (ManaChangeData manaChangeData in stateChange.Changes)
            {
                MyAssert.IsNotNull(manaChangeData, "OneBattleParticipantModel, ProcessDetailedStateChange, manaChangeData");
                
                // Each change sets either the maximum or the current value of one kind. The
                // indexer adds a kind that is missing rather than failing.
                if (manaChangeData.IsMaximumChanged)
                {
                    MyAssert.IsNotNull(MaximumManaPointsByKind, "OneBattleParticipantModel, ProcessDetailedStateChange, MaximumManaPointsByKind");
                    MaximumManaPointsByKind[manaChangeData.ManaKind] = manaChangeData.NewValue;
                }
                else
                {
                    MyAssert.IsNotNull(CurrentManaPointsByKind, "OneBattleParticipantModel, ProcessDetailedStateChange, CurrentManaPointsByKind");
                    CurrentManaPointsByKind[manaChangeData.ManaKind] = manaChangeData.NewValue;
                }
            }
            
            // Raised once per batch, even for an empty one.
            OnManaChange?.Invoke();
        }


        /// <summary>
        /// Each required kind must be present in current mana with at least the asked amount. With
        /// current {A: 3}, a cost of {A: 2} passes, while {A: 2, B: 1} fails on missing B. An empty
        /// cost passes.
        /// </summary>
        public bool IsEnoughManas(Dictionary<ManaKinds, int> manaPointsByKind)
        {
            MyAssert.IsNotNull(manaPointsByKind, "OneBattleParticipantModel, IsEnoughManas, manaPointsByKind");

            foreach (KeyValuePair<ManaKinds, int> pair in manaPointsByKind)
            {
                // A null dictionary yields null here, and "!= true" turns both null and false into
                // a failed check, so any non-empty cost fails before SetExtendedData.
                if (CurrentManaPointsByKind?.ContainsKey(pair.Key) != true
                    || CurrentManaPointsByKind[pair.Key] < pair.Value)
                {
                    return false;
                }
            }
            
            return true; 
        }


        /// <summary>
        /// Zeroes current health only, leaving the maximum, and raises OnMainDataChange like a
        /// normal main-data update.
        /// </summary>
        internal void ZatychkaZeroHealthPoints()
        {
            CurrentHealthPoints = 0;
            OnMainDataChange?.Invoke();
        }
    }
}
