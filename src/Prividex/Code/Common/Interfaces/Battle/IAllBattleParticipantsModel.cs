/*
 * Contract for the model of every participant in one battle, grouped into a left and a right team,
 * each with a fore participant chosen by id. InitializeParticipants fills it from a list of main
 * client data. ProcessExtendedClientData and ChangeClient update entries later, and Clear empties
 * the model. Listeners follow changes through separate events for the fore ids, the game mode,
 * added and removed participants, initialization and clearing.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.EnumsAndConstants.Battle;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IAllBattleParticipantsModel {
        byte LeftTeamId { get; }
        byte RightTeamId { get; }
        
        int LeftForeParticipantId { get; set; }
        int RightForeParticipantId { get; set; }
        
        Boolean IsRightParticipantIdGood { get; }
        Boolean IsLeftParticipantIdGood { get; }
        
        GameModes GameMode { get; set; }

        byte GetTeamIdByParticipantId(int participantId);
        
        IOneBattleParticipantModel GetLeftForeParticipant();
        IOneBattleParticipantModel GetRightForeParticipant();

        event Action OnLeftForeParticipantIdChange;
        event Action OnRightForeParticipantIdChange;
        event Action OnGameModeChange;
        event Action OnClear;
        event Action OnParticipantsInitialize;
        event Action<IOneBattleParticipantModel> OnParticipantAdded;
        
        public delegate void ParticipantManaChangeKostyl(int userId, ManaKinds manaKind, int change);

        /// <summary>
        /// Removal hands listeners the removed participant model together with an immediate flag,
        /// using the OnParticipantRemovedEventDelegate signature.
        /// </summary>
        event OnParticipantRemovedEventDelegate OnParticipantRemoved;
        
        event Action<string> OnEmergencyCatapulta;

        IOneBattleParticipantModel GetParticipantById(int participantId);
        
        BattleParticipantTypes GetParticipantType(int userId);
        
        List<IOneBattleParticipantModel> GetAllParticipants();
        
        int CountParticipantsOfTeam(byte teamId);
        
        /// <summary>
        /// Takes main client data only. Extended data arrives separately through
        /// ProcessExtendedClientData.
        /// </summary>
        void InitializeParticipants(List<MainClientData> clientDatas);
        void ProcessExtendedClientData(ExtendedClientData extendedClientData);
        void ChangeClient(MainClientData mainClientData);

        void Clear();
    }
}
