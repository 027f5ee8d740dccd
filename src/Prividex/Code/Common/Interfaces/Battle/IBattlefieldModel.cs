/*
 * Contract for the state of one battle's chip grid and turn. It holds chips indexed both by cell
 * and by model, the turn number and timer, interaction flags, and the ability currently used for
 * targeting. Initialize loads BattlefieldData, and the Perform methods are the entry points for
 * swaps, failed swaps, collections, falls and whole-field drops. Clear resets the model. Each kind
 * of change has its own event, many of them typed by the chip delegates declared alongside this
 * interface.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattlefieldModel {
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
        event Action<Boolean> OnInteractiveStateChange;
        event Action OnFastChipsClear;
        event Action OnTurnChange;
        event Action OnTimerRemainingSecondsChange;
        event Action OnTurnsLeftChange;
        event Action OnQueueProcessStateChange;
        event Action OnInteractionBlockChange;
        event Action OnMoveRestrictionChange;

        /// <summary>
        /// These two dictionaries are lookups in opposite directions between a cell and its chip.
        /// ChipsFall reports final cells in the same chip-to-cell shape.
        /// </summary>
        Dictionary<Vector3Int, IChipModel> PositionToChipDictionary { get; }
        Dictionary<IChipModel, Vector3Int> ChipToPositionDictionary { get; }

        Int32 BattleId { get; set; }
        Boolean IsMyTurn { get; set; }
        Boolean IsFakeSwapInEffect { get; set; }

        BattlefieldSizes Size { get; set; }
        GameModes GameMode { get; set; }
        event Action OnGameModeChange; 

        IOneAbilityModel TargetingWithAbility { get; set; }
        List<Sprite> ChipsSprites { get; set; }
        Boolean AprilJoke { get; set; }
        Int32 TurnsLeft { get; set; }
        Boolean IsQueueInProcess { get; set; }
        Boolean IsInteractionBlocked { get; set; }
        Boolean IsInteractive { get; set; }
        Int32 TimerRemainingSeconds { get; set; }
        String Description { get; }
        Int32 TurnNumber { get; set; }
        /// <summary>
        /// FakeSwapFrom and FakeSwapTo are grid cells that pair, by name, with IsFakeSwapInEffect.
        /// </summary>
        Vector3Int FakeSwapFrom { get; set; }
        Vector3Int FakeSwapTo { get; set; }
        Int32 UserId { get; set; }
        Int32 GameId { get; set; }

        void SetSizes(int fieldWidth, int fieldHeight);
        
        void Initialize(BattlefieldData fieldData);
        
        /// <summary>
        /// PerformSwap takes two plain cells, while the fail, collection and fall variants take
        /// change-data objects.
        /// </summary>
        void PerformSwap(Vector3Int fromCell, Vector3Int toCell);

        void PerformSwapFail(FailSwapChipsData changeData);

        void PerformCustomChipsCollection(CollectCustomChipsData changeData);

        void PerformChipsFall(FallChipsInDirectionData changeData);

        /// <summary>
        /// SelectedCell is nullable and SelectChipInCell accepts null, so an empty selection can be
        /// expressed.
        /// </summary>
        Nullable<Vector3Int> SelectedCell { get; }

        Boolean IsTutorialBattle { get; set; }

        List<Vector3Int> MoveRestriction { get; set; }

        void SelectChipInCell(Nullable<Vector3Int> newSelectedCell);

        IChipModel GetChipAtPosition(Vector3Int position);

        void PerformWholeFieldDrop();

        void Clear();
    }
}
