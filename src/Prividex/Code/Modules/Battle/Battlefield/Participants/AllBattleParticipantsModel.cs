/*
 * Keeps participants in a list and finds them by UserId with a linear search; the left and right
 * teams and each participant's type come from the two fore ids. Each add or remove is announced
 * twice, first on the internal event with the concrete OneBattleParticipantModel and then on the
 * interface event. Updates for unknown user ids are dropped silently; only AddClient creates a
 * participant. The fore id and game mode setters raise their events on every assignment, even an
 * unchanged one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces.Battle;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Participants
{
    /// <summary>
    /// Every participant of one battle by user id. The left fore participant is the local user and
    /// the right one the current opponent; their teams are the left and right teams.
    /// </summary>
    internal class AllBattleParticipantsModel : ScriptableObject, IAllBattleParticipantsModel
    {
        /// <summary>
        /// AddClient looks up the id before adding, so each UserId appears at most once.
        /// </summary>
        private readonly List<OneBattleParticipantModel> participants = new List<OneBattleParticipantModel>();
        private int leftForeParticipantId;
        private int rightForeParticipantId;
        private GameModes gameMode;
        /// <summary>
        /// Backing delegates for the explicit interface events, which share names with the internal
        /// events but take the interface type.
        /// </summary>
        private Action<IOneBattleParticipantModel> participantAdded;
        private OnParticipantRemovedEventDelegate participantRemoved;

        public event Action<string> OnEmergencyCatapulta;
        public event Action OnLeftForeParticipantIdChange;
        public event Action OnRightForeParticipantIdChange;
        public event Action OnGameModeChange;
        public event Action OnClear;
        public event Action OnParticipantsInitialize;
        internal event Action<OneBattleParticipantModel> OnParticipantAdded;
        internal event Action<OneBattleParticipantModel, bool> OnParticipantRemoved;

        event Action<IOneBattleParticipantModel> IAllBattleParticipantsModel.OnParticipantAdded
        {
            add => participantAdded += value;
            remove => participantAdded -= value;
        }

        event OnParticipantRemovedEventDelegate IAllBattleParticipantsModel.OnParticipantRemoved
        {
            add => participantRemoved += value;
            remove => participantRemoved -= value;
        }

        public int LeftForeParticipantId
        {
            get => leftForeParticipantId;
            set
            {
                // There is no equality check, so assigning the same id still raises the event.
                leftForeParticipantId = value;
                OnLeftForeParticipantIdChange?.Invoke();
            }
        }

        public int RightForeParticipantId
        {
            get => rightForeParticipantId;
            set
            {
                rightForeParticipantId = value;
                OnRightForeParticipantIdChange?.Invoke();
            }
        }

        public GameModes GameMode
        {
            get => gameMode;
            set
            {
                gameMode = value;
                OnGameModeChange?.Invoke();
            }
        }

        /// <summary>
        /// When the fore id matches no participant, the team comes back as 0.
        /// </summary>
        public byte LeftTeamId => GetTeamIdByParticipantId(LeftForeParticipantId);
        public byte RightTeamId => GetTeamIdByParticipantId(RightForeParticipantId);
        public bool IsLeftParticipantIdGood => GetParticipantById(LeftForeParticipantId) != null;
        public bool IsRightParticipantIdGood => GetParticipantById(RightForeParticipantId) != null;

        public byte GetTeamIdByParticipantId(int participantId) => GetParticipantById(participantId)?.TeamId ?? 0;

        internal OneBattleParticipantModel GetLeftForeParticipant() => GetParticipantById(LeftForeParticipantId);
        internal OneBattleParticipantModel GetRightForeParticipant() => GetParticipantById(RightForeParticipantId);
        internal OneBattleParticipantModel GetParticipantById(int participantId) => participants.Find(participant => participant.UserId == participantId);

        IOneBattleParticipantModel IAllBattleParticipantsModel.GetLeftForeParticipant() => GetLeftForeParticipant();
        IOneBattleParticipantModel IAllBattleParticipantsModel.GetRightForeParticipant() => GetRightForeParticipant();
        IOneBattleParticipantModel IAllBattleParticipantsModel.GetParticipantById(int participantId) => GetParticipantById(participantId);

        /// <summary>
        /// An unknown id gives Unset, then the two fore ids are checked, and then the team. With
        /// left fore 10 in team 1, user 20 in team 1 is an Ally and user 30 in team 2 is an Enemy.
        /// With no left participant, LeftTeamId is 0, so anyone in team 0 counts as an Ally.
        /// </summary>
        public BattleParticipantTypes GetParticipantType(int userId)
        {
            var participant = GetParticipantById(userId);
            if (participant == null)
                return BattleParticipantTypes.Unset;
            if (userId == LeftForeParticipantId)
                return BattleParticipantTypes.CurrentPlayer;
            if (userId == RightForeParticipantId)
                return BattleParticipantTypes.CurrentOpponent;
            return participant.TeamId == LeftTeamId ? BattleParticipantTypes.Ally : BattleParticipantTypes.Enemy;
        }

        /// <summary>
        /// A new list on each call, so the caller may change it freely.
        /// </summary>
        public List<IOneBattleParticipantModel> GetAllParticipants() => participants.Cast<IOneBattleParticipantModel>().ToList();

        public int CountParticipantsOfTeam(byte teamId) => participants.Count(participant => participant.TeamId == teamId);

        /// <summary>
        /// The list is emptied without removal events, then each entry is added with added events.
        /// A repeated user id in the input updates the first entry instead of adding a second.
        /// </summary>
        public void InitializeParticipants(List<MainClientData> clientDatas)
        {
            participants.Clear();
            clientDatas.ForEach(AddClient);
            OnParticipantsInitialize?.Invoke();
        }

        internal void AddClient(MainClientData clientData)
        {
            var participant = GetParticipantById(clientData.UserId);
            if (participant != null)
            {
                // An existing participant is updated in place and no added event is raised.
                participant.ProcessMainChange(clientData);
                return;
            }
            participant = new OneBattleParticipantModel();
            participant.SetMainData(clientData);
            participants.Add(participant);
            // The internal event fires before the interface event.
            OnParticipantAdded?.Invoke(participant);
            participantAdded?.Invoke(participant);
        }

        public void ChangeClient(MainClientData mainClientData) => GetParticipantById(mainClientData.UserId)?.ProcessMainChange(mainClientData);

        internal void RemoveClient(int userId)
        {
            var participant = GetParticipantById(userId);
            if (participant == null)
                return;
            participants.Remove(participant);
            // Both removal events get false as the second argument.
            OnParticipantRemoved?.Invoke(participant, false);
            participantRemoved?.Invoke(participant, false);
        }

        /// <summary>
        /// These three calls are skipped through ?. when no participant has the user id.
        /// </summary>
        public void ProcessExtendedClientData(ExtendedClientData extendedClientData) => GetParticipantById(extendedClientData.UserId)?.SetExtendedData(extendedClientData);

        internal void PerformDetailedStateChange(ChangeStateDetailsData stateChange) => GetParticipantById(stateChange.UserId)?.ProcessDetailedStateChange(stateChange);

        internal void ZatychkaZeroParticipantHealthPoints(int userId) => GetParticipantById(userId)?.ZatychkaZeroHealthPoints();

        public void Clear()
        {
            // Fields are written directly instead of through the setters, so only OnClear fires,
            // with no id, mode or removal events; gameMode gets the enum's zero value.
            participants.Clear();
            leftForeParticipantId = 0;
            rightForeParticipantId = 0;
            gameMode = 0;
            OnClear?.Invoke();
        }
    }
}
