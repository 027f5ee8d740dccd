/*
 * Contract for the battle's participant roster. It is filled from a list of MainClientData,
 * enriched with ExtendedClientData, and emptied by Clear. It keeps a fore participant id and a
 * byte team id for each side, and declares events for fore id, game mode, clearing,
 * initialization, additions, removals and emergency catapulta changes.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.EnumsAndConstants.Battle;

namespace Prividex.Code.Abstractions.Battle
{
    /// <summary>
    /// Removal handlers get the participant model together with an immediate flag in one call.
    /// </summary>
    public delegate void OnParticipantRemovedEventDelegate(IOneBattleParticipantModel participantModel, bool immediate);

    public interface IAllBattleParticipantsModel
    {
        byte LeftTeamId { get; }
        byte RightTeamId { get; }
        /// <summary>
        /// Settable fore ids, one per side; OnLeftForeParticipantIdChange and
        /// OnRightForeParticipantIdChange are the matching events.
        /// </summary>
        int LeftForeParticipantId { get; set; }
        int RightForeParticipantId { get; set; }
        /// <summary>
        /// Read-only checks on the two fore ids, kept separate from the ids themselves.
        /// </summary>
        bool IsRightParticipantIdGood { get; }
        bool IsLeftParticipantIdGood { get; }
        GameModes GameMode { get; set; }

        /// <summary>
        /// Gives a byte team id that can be compared with LeftTeamId and RightTeamId.
        /// </summary>
        byte GetTeamIdByParticipantId(int participantId);

        IOneBattleParticipantModel GetLeftForeParticipant();

        IOneBattleParticipantModel GetRightForeParticipant();

        event Action OnLeftForeParticipantIdChange;
        event Action OnRightForeParticipantIdChange;
        event Action OnGameModeChange;
        event Action OnClear;
        event Action OnParticipantsInitialize;
        event Action<IOneBattleParticipantModel> OnParticipantAdded;
        event OnParticipantRemovedEventDelegate OnParticipantRemoved;
        /// <summary>
        /// The only event here that carries a string.
        /// </summary>
        event Action<string> OnEmergencyCatapulta;
        IOneBattleParticipantModel GetParticipantById(int participantId);
        /// <summary>
        /// Takes a user id, whereas GetParticipantById takes a participant id.
        /// </summary>
        BattleParticipantTypes GetParticipantType(int userId);
        List<IOneBattleParticipantModel> GetAllParticipants();
        int CountParticipantsOfTeam(byte teamId);
        /// <summary>
        /// Takes the whole client list at once; ProcessExtendedClientData and ChangeClient each
        /// take a single client record.
        /// </summary>
        void InitializeParticipants(List<MainClientData> clientDatas);
        void ProcessExtendedClientData(ExtendedClientData extendedClientData);

        void ChangeClient(MainClientData mainClientData);

        void Clear();

        /// <summary>
        /// Nested delegate type carrying a user id, a mana kind and an int change.
        /// </summary>
        delegate void ParticipantManaChangeKostyl(int userId, ManaKinds manaKind, int change);
    }
}
