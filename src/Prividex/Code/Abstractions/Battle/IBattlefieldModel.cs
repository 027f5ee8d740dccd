/*
 * Contract for the battlefield state. Chips are kept in two dictionaries, one keyed by cell and
 * one keyed by chip, alongside turn, timer, game mode, selection and interaction flags. Swap,
 * fail, collection, fall and whole-field drop operations change the chips. Events are declared for
 * each kind of chip change and for each tracked flag, so views can subscribe to exactly what they
 * draw. Clear empties the model.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using UnityEngine;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattlefieldModel
    {
        event Action OnInitialize;
        event SwapChips OnSwapChips;
        event FailSwapChips OnFailSwapChips;
        event CollectChipsHorizontally OnCollectChipsHorizontally;
        event CollectChipsVertically OnCollectChipsVertically;
        event ChipsExplosion OnChipsExplosion;
        event ChipsCustomCollection OnChipsCustomCollection;
        event ChipsFall OnChipsFall;
        event ChipsChange OnChipsChange;
        event ChipsRegenerate OnChipsRegenerate;
        event ChipsLevelUp OnChipsLevelUp;
        event Action OnDropWholeField;
        event Action<bool> OnInteractiveStateChange;
        event Action OnFastChipsClear;
        event Action OnTurnChange;
        event Action OnTimerRemainingSecondsChange;
        event Action OnTurnsLeftChange;
        event Action OnQueueProcessStateChange;
        event Action OnInteractionBlockChange;
        event Action OnMoveRestrictionChange;

        /// <summary>
        /// Maps cells to chips; ChipToPositionDictionary holds the opposite direction, so lookups
        /// work both ways without scanning.
        /// </summary>
        Dictionary<Vector3Int, IChipModel> PositionToChipDictionary { get; }
        Dictionary<IChipModel, Vector3Int> ChipToPositionDictionary { get; }
        int BattleId { get; set; }
        bool IsMyTurn { get; set; }
        /// <summary>
        /// Flag paired with FakeSwapFrom and FakeSwapTo, which hold the two cells of that swap.
        /// </summary>
        bool IsFakeSwapInEffect { get; set; }
        BattlefieldSizes Size { get; set; }
        GameModes GameMode { get; set; }
        event Action OnGameModeChange;
        IOneAbilityModel TargetingWithAbility { get; set; }
        /// <summary>
        /// Settable list of chip sprites, a plain List that callers can replace as a whole.
        /// </summary>
        List<Sprite> ChipsSprites { get; set; }
        bool AprilJoke { get; set; }
        int TurnsLeft { get; set; }
        /// <summary>
        /// Settable flags paired with OnQueueProcessStateChange, OnInteractionBlockChange and
        /// OnInteractiveStateChange.
        /// </summary>
        bool IsQueueInProcess { get; set; }
        bool IsInteractionBlocked { get; set; }
        bool IsInteractive { get; set; }
        int TimerRemainingSeconds { get; set; }
        string Description { get; }
        int TurnNumber { get; set; }
        Vector3Int FakeSwapFrom { get; set; }
        Vector3Int FakeSwapTo { get; set; }
        int UserId { get; set; }
        int GameId { get; set; }

        /// <summary>
        /// Takes width and height as ints, while Size holds a BattlefieldSizes value.
        /// </summary>
        void SetSizes(int fieldWidth, int fieldHeight);

        /// <summary>
        /// Fills the model from one BattlefieldData object; OnInitialize is the matching event.
        /// </summary>
        void Initialize(BattlefieldData fieldData);

        /// <summary>
        /// Takes the two cells directly, whereas the fail, collection and fall variants take field
        /// change data objects.
        /// </summary>
        void PerformSwap(Vector3Int fromCell, Vector3Int toCell);

        void PerformSwapFail(FailSwapChipsData changeData);

        void PerformCustomChipsCollection(CollectCustomChipsData changeData);

        void PerformChipsFall(FallChipsInDirectionData changeData);

        /// <summary>
        /// Nullable cell that is read-only here and changed through SelectChipInCell, which also
        /// accepts null.
        /// </summary>
        Vector3Int? SelectedCell { get; }

        bool IsTutorialBattle { get; set; }

        /// <summary>
        /// Settable list of cells; OnMoveRestrictionChange is the matching event.
        /// </summary>
        List<Vector3Int> MoveRestriction { get; set; }

        void SelectChipInCell(Vector3Int? newSelectedCell);

        /// <summary>
        /// Returns the chip model at one cell, the same lookup that PositionToChipDictionary
        /// offers.
        /// </summary>
        IChipModel GetChipAtPosition(Vector3Int position);

        void PerformWholeFieldDrop();

        void Clear();
    }
}
