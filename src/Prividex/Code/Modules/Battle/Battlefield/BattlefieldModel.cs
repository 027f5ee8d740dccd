/*
 * Keeps the board state of a match-3 style battle as a ScriptableObject. The board is one
 * IChipModel per cell of a 1-based grid, indexed both by position and by model, alongside turn,
 * timer, mode and interaction flags. SetSizes fixes the grid, and Initialize builds the models and
 * fills them from BattlefieldData, taking sprites from ChipsSprites indexed by chip type. The
 * Perform methods then apply each board change, either by rewriting models in place or by swapping
 * models between cells in both dictionaries, and raise an event carrying the affected models. When
 * a needed cell is missing, several Perform methods raise OnEmergencyCatapulta with a message and
 * return instead of throwing.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces.Battle;
using UnityEngine;
using LogType = UnityEngine.LogType;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;

namespace Prividex.Code.Modules.Battle.Battlefield{
    internal class BattlefieldModel : ScriptableObject, IBattlefieldModel{

        #region Events

        /// <summary>
        /// Raised with a short message naming the failing operation when a Perform method finds a
        /// needed cell missing from PositionToChipDictionary. Being internal, only code in the same
        /// assembly can subscribe.
        /// </summary>
        internal event Action<string> OnEmergencyCatapulta;
        public event Action OnInitialize;
        public event SwapChips OnSwapChips;
        public event FailSwapChips OnFailSwapChips;
        public event CollectChipsHorizontally OnCollectChipsHorizontally;
        public event CollectChipsVertically OnCollectChipsVertically;
        public event ChipsExplosion OnChipsExplosion;
        public event ChipsCustomCollection OnChipsCustomCollection;
        public event ChipsFall OnChipsFall;
        public event ChipsChange OnChipsChange;
        public event ChipsRegenerate OnChipsRegenerate;
        public event ChipsLevelUp OnChipsLevelUp;
        public event Action OnDropWholeField;
        public event Action<bool> OnInteractiveStateChange;
        public event Action OnFastChipsClear;
        public event Action OnTurnChange;
        public event Action OnTimerRemainingSecondsChange;
        public event Action OnGameModeChange;

        #endregion

        #region Fields

        /// <summary>
        /// Backing fields for IsInteractive, IsMyTurn, TimerRemainingSeconds and GameMode further
        /// down. Clear writes them directly, so resetting them raises none of their change events.
        /// </summary>
        private bool isInteractive;
        private bool isMyTurn;
        private int timerRemainingSeconds;
        private GameModes gameMode;

        #endregion

        #region Properties

        public IOneAbilityModel TargetingWithAbility { get; set; }

        /// <summary>
        /// Cell of the current selection, or null. It is kept together with the private
        /// SelectedChip so the previous chip's IsSelected flag can be switched off on the next
        /// selection.
        /// </summary>
        public Vector3Int? SelectedCell { get; private set; }
        private int FieldWidth { get; set; }
        private int FieldHeight { get; set; }
        /// <summary>
        /// Holds one IChipModel for every cell for the whole battle, empty cells included.
        /// Collections and explosions clear the model in place rather than removing the key, so a
        /// missing key means the board is out of sync.
        /// </summary>
        public Dictionary<Vector3Int, IChipModel> PositionToChipDictionary { get; private set; }
        public Dictionary<IChipModel, Vector3Int> ChipToPositionDictionary { get; private set; }
        public int BattleId { get; set; }
        public BattlefieldSizes Size { get; set; }
        public String Description { get; private set; }
        public int TurnNumber { get; set; }
        public Boolean IsFakeSwapInEffect { get; set; }
        public Vector3Int FakeSwapFrom { get; set; }
        public Vector3Int FakeSwapTo { get; set; }

        private IChipModel SelectedChip { get; set; }

        public List<Sprite> ChipsSprites { get; set; }
        internal string StreamingBattleEffectsUrl { get; set; }
        public bool AprilJoke { get; set; }
        public int UserId { get; set; }
        public int GameId { get; set; }
        public bool IsTutorialBattle { get; set; }

        private List<Vector3Int> moveRestriction;
        /// <summary>
        /// Null lets every move through; a list limits moves to its cells.
        /// </summary>
        public List<Vector3Int> MoveRestriction{
            get => moveRestriction;
            // Raises OnMoveRestrictionChange on every assignment, even when the same list or null
            // is assigned again.
            set{
                moveRestriction = value;
                OnMoveRestrictionChange?.Invoke();
            }
        }
        public event Action OnMoveRestrictionChange;

        #endregion

        #region Unity methods

        /// <summary>
        /// Unity runs OnEnable when the ScriptableObject instance is created or loaded, and that is
        /// where both dictionaries get created. Every other member asserts or relies on them being
        /// non-null.
        /// </summary>
        protected void OnEnable(){
            PositionToChipDictionary = new Dictionary<Vector3Int, IChipModel>();
            ChipToPositionDictionary = new Dictionary<IChipModel, Vector3Int>();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds one IChipModel per cell and then fills them from fieldData.Chips. SetSizes must
        /// run first: with a width or height of 0 no cells are created, and the first chip throws
        /// below.
        /// </summary>
        public void Initialize(BattlefieldData fieldData){
            MyAssert.IsNotNull(fieldData, "BattlefieldModel, Initialize, fieldData");
            Description = fieldData.Description;
            // Drops any previous board from both dictionaries, so a second Initialize starts from
            // an empty grid and the duplicate-key asserts below hold.
            ClearChips();
            MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, Initialize, PositionToChipDictionary");
            // Creates models for x from 1 to FieldWidth and y from 1 to FieldHeight, so a 6 by 7
            // field yields 42 models before any data is applied. Each model receives the effects
            // URL here, so StreamingBattleEffectsUrl has to be set before this call.
            for (Int32 horizontal = 1; horizontal <= FieldWidth; horizontal++){
                for (Int32 vertical = 1; vertical <= FieldHeight; vertical++){
                    Vector3Int position = new Vector3Int(horizontal, vertical, 0);
                    IChipModel chipModel = CreateInstance<ChipModel>();
                    chipModel.StreamingBattleEffectsUrl = StreamingBattleEffectsUrl;
                    MyAssert.IsFalse(PositionToChipDictionary.ContainsKey(position), "BattlefieldModel, Initialize, PositionToChipDictionary");
                    PositionToChipDictionary.Add(position, chipModel);
                    MyAssert.IsFalse(ChipToPositionDictionary.ContainsKey(chipModel), "BattlefieldModel, Initialize, ChipToPositionDictionary");
                    ChipToPositionDictionary.Add(chipModel, position);
                }
            }
            MyAssert.IsNotNull(fieldData.Chips, "BattlefieldModel, Initialize, Chips");
            // Chips is read row by row, starting with row y = 1: x = i % FieldWidth + 1 and y = i
            // / FieldWidth + 1. With FieldWidth 6, index 7 gives vertical 1 and horizontal 1, so
            // cell (2,2), and index 5 gives (6,1).
            for (Int32 i = 0, length = fieldData.Chips.Count; i < length; i++){
                Int32 vertical = i/FieldWidth;
                Int32 horizontal = i - vertical*FieldWidth;
                Vector3Int position = new Vector3Int(horizontal + 1, vertical + 1, 0);
                ChipData chipData = fieldData.Chips[i];
                // The key is missing once Chips holds more entries than FieldWidth * FieldHeight,
                // because the row index then passes FieldHeight. Fewer entries leave the last
                // cells with their freshly created models.
                if (!PositionToChipDictionary.ContainsKey(position)){
                    throw new Exception($"Specific exception 763245. {i}, {vertical}, {horizontal}, {FieldWidth}, {FieldHeight}, {PositionToChipDictionary.Count}, {fieldData.Chips.Count}.");
                }
                IChipModel chipModel = PositionToChipDictionary[position];
                MyAssert.IsNotNull(chipModel, "BattlefieldModel, Initialize, chipModel");
                // The chip type's integer value is the index into ChipsSprites, so the list must
                // hold a sprite for every type up to the highest one used.
                MyAssert.IsNotNull(ChipsSprites, "BattlefieldModel, Initialize, ChipsSprites");
                MyAssert.IsTrue(ChipsSprites.Count > (Int32) chipData.Type, "BattlefieldModel, Initialize, ChipsSprites");
                chipModel.SetData(chipData, ChipsSprites[(Int32) chipData.Type]);
            }
            // Raised only after every listed chip has had its data applied.
            OnInitialize?.Invoke();
        }

        /// <summary>
        /// Returns the model to its pre-battle values. TurnNumber and turnsLeft go back to -1 and
        /// the field size to 0, so a new battle needs SetSizes again before Initialize.
        /// </summary>
        public void Clear(){
            FieldWidth = 0;
            FieldHeight = 0;
            TurnNumber = -1;
            ClearChips();
            BattleId = 0;
            Size = 0;
            Description = null;
            isInteractive = false;
            isMyTurn = false;
            timerRemainingSeconds = 0;
            gameMode = 0;
            turnsLeft = -1;
            SelectedCell = null;
            SelectedChip = null;
            IsFakeSwapInEffect = false;
        }

        /// <summary>
        /// Selects the chip at the given cell, or with no argument only clears the selection. The
        /// previous chip's IsSelected is switched off first, so through this method at most one
        /// chip is flagged at a time.
        /// </summary>
        public void SelectChipInCell(Vector3Int? newSelectedCell = null){
            if (SelectedChip != null){
                SelectedChip.IsSelected = false;
            }
            SelectedCell = newSelectedCell;
            if (newSelectedCell != null){
                // A cell off the board gives null from GetChipAtPosition and trips the assert
                // below.
                SelectedChip = GetChipAtPosition(newSelectedCell.Value);
                MyAssert.IsNotNull(SelectedChip, "BattlefieldModel, SelectChipInCell, SelectedChip");
                SelectedChip.IsSelected = true;
            }
        }

        /// <summary>
        /// Looks the cell up without throwing. Positions outside the grid, or any position after
        /// the chips were cleared, give null, which PerformExplosion and PerformPrompt use to skip
        /// cells.
        /// </summary>
        public IChipModel GetChipAtPosition(Vector3Int position){
            MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, GetChipAtPosition, PositionToChipDictionary");
            IChipModel chipModel;
            PositionToChipDictionary.TryGetValue(position, out chipModel);
            return chipModel;
        }

        private void ClearChipModelInPosition(Vector3Int position){
            MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, ClearChipModelInPosition, PositionToChipDictionary, 1");
            MyAssert.IsTrue(PositionToChipDictionary.ContainsKey(position), "BattlefieldModel, ClearChipModelInPosition, PositionToChipDictionary");
            MyAssert.IsNotNull(PositionToChipDictionary[position], "BattlefieldModel, ClearChipModelInPosition, PositionToChipDictionary, 2");
            // Resets the model that sits in the cell. ChipToPositionDictionary is left as is, so
            // the cleared model still maps to its cell and later falls or changes can move or
            // refill it.
            PositionToChipDictionary[position].Clear();
        }

        /// <summary>
        /// Afterwards GetChipAtPosition returns null everywhere, and the Perform methods that check
        /// keys take their OnEmergencyCatapulta path until Initialize runs again.
        /// </summary>
        private void ClearChips(){
            MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, ClearChips, PositionToChipDictionary");
            PositionToChipDictionary.Clear();
            MyAssert.IsNotNull(ChipToPositionDictionary, "BattlefieldModel, ClearChips, ChipToPositionDictionary");
            ChipToPositionDictionary.Clear();
        }

        /// <summary>
        /// Exchanges the models of two cells in both dictionaries, so each model object moves with
        /// its chip rather than having its data copied. For from (2,3) and to (3,3), the model that
        /// was at (2,3) now maps to (3,3), and the other way round.
        /// </summary>
        public void PerformSwap(Vector3Int fromCell, Vector3Int toCell){
            MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, PerformSwap, PositionToChipDictionary");
            // If either cell is unknown, every known position is logged before the emergency event
            // and nothing is swapped.
            if (!PositionToChipDictionary.ContainsKey(fromCell) || !PositionToChipDictionary.ContainsKey(toCell)){
                this.Trace(LogType.Error, "====");
                this.Trace(LogType.Error, "PositionToChipDictionary does not contain needed 'fromCell' or 'toCell' position for PerformSwap, sorry.");
                this.Trace(LogType.Error, $"Needed positions: {fromCell} | {toCell}");
                this.Trace(LogType.Error, "Have positions:");
                foreach (var position in PositionToChipDictionary.Keys){
                    this.Trace(LogType.Error, position);
                }
                this.Trace(LogType.Error, "Activating Emergency Catapulta!");
                this.Trace(LogType.Error, "====");
                OnEmergencyCatapulta?.Invoke("Emergency Catapulta! PerformSwap failed.");
                return;
            }
            IChipModel fromChipModel = PositionToChipDictionary[fromCell];
            IChipModel toChipModel = PositionToChipDictionary[toCell];
            PositionToChipDictionary[fromCell] = toChipModel;
            PositionToChipDictionary[toCell] = fromChipModel;
            MyAssert.IsNotNull(ChipToPositionDictionary, "BattlefieldModel, PerformSwap, ChipToPositionDictionary");
            ChipToPositionDictionary[fromChipModel] = toCell;
            ChipToPositionDictionary[toChipModel] = fromCell;
            // The two models are passed in their original from/to roles, although each now sits in
            // the other's cell.
            OnSwapChips?.Invoke(fromChipModel, toChipModel);
        }

        /// <summary>
        /// Changes nothing on the board; it only looks up both models so listeners can show a
        /// rejected swap. Only a missing FromCell leads to the emergency event, while ToCell is
        /// only asserted.
        /// </summary>
        public void PerformSwapFail(FailSwapChipsData changeData){
            MyAssert.IsNotNull(changeData, "BattlefieldModel, PerformSwapFail, changeData");
            if (!PositionToChipDictionary.ContainsKey(changeData.FromCell)){
                OnEmergencyCatapulta?.Invoke("PerformSwapFail");
                return;
            }
            IChipModel fromChipModel = PositionToChipDictionary[changeData.FromCell];
            MyAssert.IsTrue(PositionToChipDictionary.ContainsKey(changeData.ToCell), "BattlefieldModel, PerformSwapFail, PositionToChipDictionary");
            IChipModel toChipModel = PositionToChipDictionary[changeData.ToCell];
            OnFailSwapChips?.Invoke(fromChipModel, toChipModel);
        }

        /// <summary>
        /// Clears Length cells starting at LeftmostCell and moving toward larger x, then reports
        /// the models in that order. With LeftmostCell (2,3) and Length 3 it clears (2,3), (3,3)
        /// and (4,3).
        /// </summary>
        internal void PerformHorizontalCollection(CollectHorizontalData changeData){
            List<IChipModel> collectedChipModels = new List<IChipModel>();
            MyAssert.IsNotNull(changeData, "BattlefieldModel, PerformHorizontalCollection, changeData");
            MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, PerformHorizontalCollection, PositionToChipDictionary");
            // Only the starting cell leads to the emergency path. Later cells that fall outside
            // the grid are skipped without notice, so the reported list can be shorter than
            // Length.
            if (!PositionToChipDictionary.ContainsKey(changeData.LeftmostCell)){
                OnEmergencyCatapulta?.Invoke("Emergency Catapulta! PerformHorizontalCollection failed.");
                return;
            }
            IChipModel leftmostChipModel = PositionToChipDictionary[changeData.LeftmostCell];
            collectedChipModels.Add(leftmostChipModel);
            ClearChipModelInPosition(changeData.LeftmostCell);
            // A Length of 0 or 1 still collects the starting cell.
            for (Int32 i = 1; i < changeData.Length; i++){
                Vector3Int shiftedPosition = changeData.LeftmostCell + Vector3Int.right*i;
                if (PositionToChipDictionary.ContainsKey(shiftedPosition)){
                    collectedChipModels.Add(PositionToChipDictionary[shiftedPosition]);
                    ClearChipModelInPosition(shiftedPosition);
                }
            }
            OnCollectChipsHorizontally?.Invoke(collectedChipModels);
        }

        /// <summary>
        /// Works like PerformHorizontalCollection along y. Vector3Int.up adds 1 to y, so
        /// TopmostCell (4,1) with Length 3 clears (4,1), (4,2) and (4,3).
        /// </summary>
        internal void PerformVerticalCollection(CollectVerticalData changeData){
            List<IChipModel> collectedChipModels = new List<IChipModel>();
            MyAssert.IsNotNull(changeData, "BattlefieldModel, PerformVerticalCollection, changeData");
            MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, PerformVerticalCollection, PositionToChipDictionary");
            if (!PositionToChipDictionary.ContainsKey(changeData.TopmostCell)){
                OnEmergencyCatapulta?.Invoke("PerformVerticalCollection");
                return;
            }
            IChipModel leftmostChipModel = PositionToChipDictionary[changeData.TopmostCell];
            collectedChipModels.Add(leftmostChipModel);
            ClearChipModelInPosition(changeData.TopmostCell);
            for (Int32 i = 1; i < changeData.Length; i++){
                Vector3Int shiftedPosition = changeData.TopmostCell + Vector3Int.up*i;
                if (PositionToChipDictionary.ContainsKey(shiftedPosition)){
                    collectedChipModels.Add(PositionToChipDictionary[shiftedPosition]);
                    ClearChipModelInPosition(shiftedPosition);
                }
            }
            OnCollectChipsVertically?.Invoke(collectedChipModels);
        }

        /// <summary>
        /// Clears every cell in the square of side 2 * Range + 1 around FromCell. Range 1 at (3,3)
        /// covers x and y from 2 to 4, which is nine cells, and Range 0 covers FromCell alone.
        /// Cells outside the grid return null and are skipped, so there is no emergency path here,
        /// and cells that were already empty are still reported.
        /// </summary>
        internal void PerformExplosion(ExplosionData changeData){
            List<IChipModel> explodedChipModels = new List<IChipModel>();
            MyAssert.IsNotNull(changeData, "BattlefieldModel, PerformExplosion, changeData");
            Vector3Int epicenter = changeData.FromCell;
            Vector3Int firstPosition = epicenter - new Vector3Int(
                                           (Int32) changeData.Range, (Int32) changeData.Range, 0);
            Vector3Int secondPosition = epicenter + new Vector3Int(
                                            (Int32) changeData.Range, (Int32) changeData.Range, 0);
            for (Int32 horizontal = firstPosition.x; horizontal <= secondPosition.x; horizontal++){
                for (Int32 vertical = firstPosition.y; vertical <= secondPosition.y; vertical++){
                    Vector3Int position = new Vector3Int(horizontal, vertical, 0);
                    IChipModel explodingChip = GetChipAtPosition(position);
                    if (explodingChip != null){
                        explodedChipModels.Add(explodingChip);
                        ClearChipModelInPosition(position);
                    }
                }
            }
            OnChipsExplosion?.Invoke(explodedChipModels);
        }

        /// <summary>
        /// Clears the listed cells in list order and reports their models in that same order.
        /// </summary>
        public void PerformCustomChipsCollection(CollectCustomChipsData changeData){
            MyAssert.IsNotNull(changeData, "BattlefieldModel, PerformCustomChipsCollection, changeData");
            List<IChipModel> collectedChips = new List<IChipModel>();
            MyAssert.IsNotNull(changeData.Cells, "BattlefieldModel, PerformCustomChipsCollection, Cells");
            MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, PerformCustomChipsCollection, PositionToChipDictionary");
            foreach (Vector3Int position in changeData.Cells){
                // On the first unknown cell the method logs all known positions and raises the
                // emergency event. Cells earlier in the list stay cleared, and
                // OnChipsCustomCollection is not raised.
                if (!PositionToChipDictionary.ContainsKey(position)){
                	this.Trace(LogType.Error, "====");
                	this.Trace(LogType.Error, "PositionToChipDictionary does not contain needed position for PerformCustomChipsCollection, sorry.");
                	this.Trace(LogType.Error, $"Needed position: {position}");
                	this.Trace(LogType.Error, "Have positions:");
                    foreach (var pos in PositionToChipDictionary.Keys){
                	    this.Trace(LogType.Error, pos);
                    }
                	this.Trace(LogType.Error, "Activating Emergency Catapulta!");
                	this.Trace(LogType.Error, "====");
                    OnEmergencyCatapulta?.Invoke("Emergency Catapulta! PerformCustomChipsCollection failed.");
                    return;
                }
                MyAssert.IsTrue(PositionToChipDictionary.ContainsKey(position), "BattlefieldModel, PerformCustomChipsCollection, PositionToChipDictionary");
                collectedChips.Add(PositionToChipDictionary[position]);
                ClearChipModelInPosition(position);
            }
            OnChipsCustomCollection?.Invoke(collectedChips);
        }

        /// <summary>
        /// Rewrites the type, sprite and level of each listed cell's model in place. Models whose
        /// type was Empty before the change are reported as regenerated, and the rest as changed.
        /// </summary>
        internal void PerformChipsChange(ChangeChipsData changeData){
            MyAssert.IsNotNull(changeData, "BattlefieldModel, PerformChipsChange, changeData");
            List<IChipModel> changedChipModels = new List<IChipModel>();
            List<IChipModel> regeneratedChipModels = new List<IChipModel>();
            MyAssert.IsNotNull(changeData.ChipsToChange, "BattlefieldModel, PerformChipsChange, ChipsToChange");
            MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, PerformChipsChange, PositionToChipDictionary");
            foreach (OneChipChangeData chipChangeData in changeData.ChipsToChange){
                MyAssert.IsNotNull(chipChangeData, "BattlefieldModel, PerformChipsChange, chipChangeData");
                if (!PositionToChipDictionary.ContainsKey(chipChangeData.Cell)){
                    OnEmergencyCatapulta?.Invoke("Emergency Catapulta! PerformChipsChange failed.");
                    return;
                }
                IChipModel changingChipModel = PositionToChipDictionary[chipChangeData.Cell];
                MyAssert.IsNotNull(changingChipModel, "BattlefieldModel, PerformChipsChange, chipModel");
                if (changingChipModel.ChipType == ChipTypes.Empty){
                    regeneratedChipModels.Add(changingChipModel);
                }
                else{
                    changedChipModels.Add(changingChipModel);
                }
                MyAssert.IsNotNull(ChipsSprites, "BattlefieldModel, PerformChipsChange, ChipsSprites");
                MyAssert.IsTrue(ChipsSprites.Count > (Int32) chipChangeData.NewType, "BattlefieldModel, PerformChipsChange, ChipsSprites");
                changingChipModel.ChangeChip(chipChangeData.NewType, ChipsSprites[(Int32) chipChangeData.NewType], chipChangeData.NewLevel);
            }
            // Regeneration is reported before changes, and each event fires only when its list is
            // non-empty.
            if (regeneratedChipModels.Count > 0){
                OnChipsRegenerate?.Invoke(regeneratedChipModels);
            }
            if (changedChipModels.Count > 0){
                OnChipsChange?.Invoke(changedChipModels);
            }
        }

        /// <summary>
        /// Slides every non-empty chip in Direction until it meets a non-empty chip or the edge,
        /// compacting each column for a y direction or each row for an x direction. A move swaps
        /// the chip's model with the empty model at the target, so both dictionaries stay
        /// one-to-one. When both components are non-zero, the y pass runs first and the x pass then
        /// works on its result.
        /// </summary>
        public void PerformChipsFall(FallChipsInDirectionData changeData){
            Dictionary<IChipModel, Vector3Int> fallenChipsNewPositions = new Dictionary<IChipModel, Vector3Int>();
            MyAssert.IsNotNull(changeData, "BattlefieldModel, PerformChipsFall, changeData");
            if (changeData.Direction.y != 0){
                for (Int32 horizontal = 1; horizontal <= FieldWidth; horizontal++){
                    Int32 verticalStart;
                    // Because the loop subtracts Direction.y, y +1 scans from FieldHeight - 1 down
                    // to 1, and y -1 scans from 2 up to FieldHeight.
                    if (changeData.Direction.y > 0){
                        verticalStart = FieldHeight - 1;
                    }
                    else{
                        verticalStart = 2;
                    }
                    // The scan starts one cell in from the destination edge and walks away from
                    // it, so cells nearer that edge settle first and block the ones behind. Take
                    // direction y +1 in a column of height 4, with A at y1, B at y3, and y2 and y4
                    // empty. B moves from 3 to 4 and y2 is skipped. A then slides through y2 and
                    // y3 and stops at y3, next to B.
                    for (Int32 vertical = verticalStart; vertical > 0 && vertical <= FieldHeight; vertical -= changeData.Direction.y){
                        Vector3Int fromPosition = new Vector3Int(horizontal, vertical, 0);
                        Vector3Int toPosition = fromPosition;
                        Vector3Int chipPosition = fromPosition;
                        // Unlike the x pass below, the y pass checks for a missing model, logs all
                        // known positions and raises the emergency event. It then returns before
                        // OnChipsFall, keeping the moves already made in this call.
                        IChipModel movingChip = GetChipAtPosition(toPosition);
                        if (movingChip == null){
                            this.Trace(LogType.Error, "====");
                            this.Trace(LogType.Error, $"Chip at position {toPosition} does not exist, sorry. This is {nameof(PerformChipsFall)}.");
                            this.Trace(LogType.Error, "Have positions:");
                            foreach (var pos in PositionToChipDictionary.Keys){
                            	this.Trace(LogType.Error, pos);
                            }
                            this.Trace(LogType.Error, "Activating Emergency Catapulta!");
                            this.Trace(LogType.Error, "====");
                            OnEmergencyCatapulta?.Invoke("Emergency Catapulta! PerformChipsFall failed.");
                            return;
                        }
                        MyAssert.IsNotNull(movingChip, "BattlefieldModel, PerformChipsFall, movingChip, 1");
                        if (movingChip.ChipType != ChipTypes.Empty){
                            // Steps one cell at a time. toPosition keeps the farthest empty cell
                            // reached, and the loop ends at the first non-empty cell or past the
                            // edge.
                            while (true){
                                chipPosition += new Vector3Int(0, changeData.Direction.y, 0);
                                if (chipPosition.y > FieldHeight || chipPosition.y <= 0){
                                    break;
                                }
                                IChipModel chipAtPosition = GetChipAtPosition(chipPosition);
                                MyAssert.IsNotNull(chipAtPosition, "BattlefieldModel, PerformChipsFall, chipAtPosition, 1");
                                if (chipAtPosition.ChipType == ChipTypes.Empty){
                                    toPosition = chipPosition;
                                }
                                else{
                                    break;
                                }
                            }
                            if (toPosition != fromPosition){
                                MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, PerformChipsFall, PositionToChipDictionary, 1");
                                MyAssert.IsTrue(PositionToChipDictionary.ContainsKey(fromPosition), "BattlefieldModel, PerformChipsFall, PositionToChipDictionary, fromPosition, 1");
                                IChipModel fromChip = PositionToChipDictionary[fromPosition];
                                MyAssert.IsTrue(PositionToChipDictionary.ContainsKey(toPosition), "BattlefieldModel, PerformChipsFall, PositionToChipDictionary, toPosition, 1");
                                IChipModel toChip = PositionToChipDictionary[toPosition];
                                PositionToChipDictionary[fromPosition] = toChip;
                                PositionToChipDictionary[toPosition] = fromChip;
                                MyAssert.IsNotNull(ChipToPositionDictionary, "BattlefieldModel, PerformChipsFall, ChipToPositionDictionary");
                                ChipToPositionDictionary[fromChip] = toPosition;
                                ChipToPositionDictionary[toChip] = fromPosition;
                                // Records both the moved chip and the empty model it displaced. A
                                // model that moves more than once keeps only its last entry, which
                                // is its final cell.
                                fallenChipsNewPositions[fromChip] = toPosition;
                                fallenChipsNewPositions[toChip] = fromPosition;
                            }
                        }
                    }
                }
            }
            // Mirrors the y pass along x. The variable named verticalStart holds the starting
            // column here: FieldWidth - 1 for x +1, and 2 for x -1.
            if (changeData.Direction.x != 0){
                for (Int32 vertical = 1; vertical <= FieldHeight; vertical++){
                    Int32 verticalStart;
                    if (changeData.Direction.x > 0){
                        verticalStart = FieldWidth - 1;
                    }
                    else{
                        verticalStart = 2;
                    }
                    for (Int32 horizontal = verticalStart; horizontal > 0 && horizontal <= FieldWidth; horizontal -= changeData.Direction.x){
                        Vector3Int fromPosition = new Vector3Int(horizontal, vertical, 0);
                        Vector3Int toPosition = fromPosition;
                        Vector3Int chipPosition = fromPosition;
                        IChipModel movingChip = GetChipAtPosition(toPosition);
                        // In the x pass a missing model is only asserted.
                        MyAssert.IsNotNull(movingChip, "BattlefieldModel, PerformChipsFall, movingChip, 2");
                        if (movingChip.ChipType != ChipTypes.Empty){
                            while (true){
                                chipPosition += new Vector3Int(changeData.Direction.x, 0, 0);
                                if (chipPosition.x > FieldWidth || chipPosition.x <= 0){
                                    break;
                                }
                                IChipModel chipAtPosition = GetChipAtPosition(chipPosition);
                                MyAssert.IsNotNull(chipAtPosition, "BattlefieldModel, PerformChipsFall, chipAtPosition, 2");
                                if (chipAtPosition.ChipType == ChipTypes.Empty){
                                    toPosition = chipPosition;
                                }
                                else{
                                    break;
                                }
                            }
                            if (toPosition != fromPosition){
                                MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, PerformChipsFall, PositionToChipDictionary, 2");
                                MyAssert.IsTrue(PositionToChipDictionary.ContainsKey(fromPosition), "BattlefieldModel, PerformChipsFall, PositionToChipDictionary, fromPosition, 2");
                                IChipModel fromChip = PositionToChipDictionary[fromPosition];
                                MyAssert.IsTrue(PositionToChipDictionary.ContainsKey(toPosition), "BattlefieldModel, PerformChipsFall, PositionToChipDictionary, toPosition, 2");
                                IChipModel toChip = PositionToChipDictionary[toPosition];
                                PositionToChipDictionary[fromPosition] = toChip;
                                PositionToChipDictionary[toPosition] = fromChip;
                                MyAssert.IsNotNull(ChipToPositionDictionary, "BattlefieldModel, PerformChipsFall, ChipToPositionDictionary, 2");
                                ChipToPositionDictionary[fromChip] = toPosition;
                                ChipToPositionDictionary[toChip] = fromPosition;
                                fallenChipsNewPositions[fromChip] = toPosition;
                                fallenChipsNewPositions[toChip] = fromPosition;
                            }
                        }
                    }
                }
            }
            // Raised once per call even when nothing moved, in which case the dictionary is empty.
            OnChipsFall?.Invoke(fallenChipsNewPositions);
        }

        /// <summary>
        /// Raises every chip of ChipType whose level is below ChipLevel to exactly ChipLevel. Chips
        /// at or above it are untouched, so levels never go down here, and the event fires even
        /// with an empty list.
        /// </summary>
        internal void PerformChipsLevelupByType(ChipsLevelUpByTypeData changeData){
            MyAssert.IsNotNull(changeData, "BattlefieldModel, PerformChipsLevelupByType, changeData");
            List<IChipModel> levelledUpChipModels = new List<IChipModel>();
            MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, PerformChipsLevelupByType, PositionToChipDictionary");
            foreach (IChipModel chip in PositionToChipDictionary.Values){
                MyAssert.IsNotNull(chip, "BattlefieldModel, PerformChipsLevelupByType, chip");
                if (chip.ChipType == changeData.ChipType && chip.ChipLevel < changeData.ChipLevel){
                    chip.ChipLevel = changeData.ChipLevel;
                    levelledUpChipModels.Add(chip);
                }
            }
            OnChipsLevelUp?.Invoke(levelledUpChipModels);
        }

        /// <summary>
        /// Converts every chip matching both TypeFrom and LevelFrom to TypeTo at LevelTo, using the
        /// sprite for TypeTo. The event fires even when no chip matched.
        /// </summary>
        internal void PerformGlobalChipsReplace(GlobalChipsReplaceData changeData){
            List<IChipModel> replacedChips = new List<IChipModel>();
            MyAssert.IsNotNull(changeData, "BattlefieldModel, PerformGlobalChipsReplace, changeData");
            MyAssert.IsNotNull(ChipsSprites, "BattlefieldModel, PerformGlobalChipsReplace, ChipsSprites");
            foreach (IChipModel chip in PositionToChipDictionary.Values){
                MyAssert.IsNotNull(chip, "BattlefieldModel, PerformGlobalChipsReplace, chip");
                if (chip.ChipType == changeData.TypeFrom && chip.ChipLevel == changeData.LevelFrom){
                    // When TypeTo equals the current type, the chip is left as it is, level
                    // included, yet it is still added to the reported list below.
                    if (chip.ChipType != changeData.TypeTo){
                        MyAssert.IsTrue(ChipsSprites.Count > (Int32)changeData.TypeTo, "BattlefieldModel, PerformGlobalChipsReplace, Count");
                        chip.ChangeChip(changeData.TypeTo, ChipsSprites[(Int32)changeData.TypeTo], changeData.LevelTo);
                    }
                    replacedChips.Add(chip);
                }
            }
            OnChipsChange?.Invoke(replacedChips);
        }

        /// <summary>
        /// Shifts the level of each chip of ChipType whose level lies within
        /// MinimumChipLevel..MaximumChipLevel by Delta, clamped to that same range.
        /// </summary>
        internal void PerformGlobalChipsLevelChange(GlobalChipsLevelChangeData changeData){
            List<IChipModel> change = new List<IChipModel>();
            MyAssert.IsNotNull(changeData, "BattlefieldModel, PerformGlobalChipsLevelChange, changeData");
            foreach (IChipModel chip in PositionToChipDictionary.Values){
                MyAssert.IsNotNull(chip, "BattlefieldModel, PerformGlobalChipsLevelChange, chip");
                if (chip.ChipType == changeData.ChipType && chip.ChipLevel <= changeData.MaximumChipLevel && chip.ChipLevel >= changeData.MinimumChipLevel){
                    // With minimum 1, maximum 3 and level 2, Delta +2 gives 4, which is clamped to
                    // 3. Delta -5 gives -3, which is clamped to 1.
                    Int32 newLevel = Math.Min(Math.Max(chip.ChipLevel + changeData.Delta, changeData.MinimumChipLevel), changeData.MaximumChipLevel);
                    // A chip whose clamped level equals its current one, such as one already at
                    // the maximum with a positive Delta, is neither changed nor reported.
                    if (newLevel != chip.ChipLevel){
                        chip.ChipLevel = (Byte)newLevel;
                        change.Add(chip);
                    }
                }
            }
            OnChipsChange?.Invoke(change);
        }

        /// <summary>
        /// Empties both dictionaries and raises OnDropWholeField. The models are dropped from the
        /// maps rather than cleared one by one.
        /// </summary>
        public void PerformWholeFieldDrop(){
            ClearChips();
            OnDropWholeField?.Invoke();
        }

        /// <summary>
        /// Empties the board the same way as PerformWholeFieldDrop, signalled through
        /// OnFastChipsClear instead.
        /// </summary>
        internal void PerformFastChipsClear(){
            ClearChips();
            OnFastChipsClear?.Invoke();
        }

        /// <summary>
        /// Empties the board without raising any event.
        /// </summary>
        internal void PerformGameOver(){
            ClearChips();
        }

        /// <summary>
        /// Sets the Prompt flag on the chips at the given cells, ignoring positions with no model.
        /// The flags stay on until StopPrompts turns Prompt off on every chip on the board.
        /// </summary>
        internal void PerformPrompt(List<Vector3Int> cellsPositionsList){
            MyAssert.IsNotNull(cellsPositionsList, "BattlefieldModel, PerformPrompt, cellsPositionsList");
            foreach (Vector3Int position in cellsPositionsList){
                IChipModel chip = GetChipAtPosition(position);
                if (chip != null){
                    chip.Prompt = true;
                }
            }
        }

        internal void StopPrompts(){
            MyAssert.IsNotNull(PositionToChipDictionary, "BattlefieldModel, StopPrompts, PositionToChipDictionary");
            foreach (IChipModel chip in PositionToChipDictionary.Values){
                MyAssert.IsNotNull(chip, "BattlefieldModel, StopPrompts, chip");
                chip.Prompt = false;
            }
        }

        /// <summary>
        /// Only a width of exactly 6 counts as Small; any other width, for instance 8, gives Large,
        /// and the height plays no part. Initialize's loops and index arithmetic read these values.
        /// </summary>
        public void SetSizes(Int32 fieldWidth, Int32 fieldHeight){
            FieldWidth = fieldWidth;
            FieldHeight = fieldHeight;
            Size = FieldWidth == 6 ? BattlefieldSizes.Small : BattlefieldSizes.Large;
        }

        #endregion

        #region Nested











        #region Turns, Modes, AdditionalData

        /// <summary>
        /// Starts at -1, which Clear also restores directly. The setter raises OnTurnsLeftChange
        /// only when the value actually changes.
        /// </summary>
        private int turnsLeft = -1;
        public int TurnsLeft{
            get => turnsLeft;
            set{
                if (value != turnsLeft){
                    turnsLeft = value;
                    OnTurnsLeftChange?.Invoke();
                }
            }
        }
        /// <summary>
        /// GameMode, IsInteractive, IsMyTurn and TimerRemainingSeconds follow the same rule: the
        /// event fires only when the new value differs. IsInteractive also passes the new value to
        /// its listeners.
        /// </summary>
        public GameModes GameMode{
            get => gameMode;
            set{
                if (gameMode != value){
                    gameMode = value;
                    OnGameModeChange?.Invoke();
                }
            }
        }
        public bool IsInteractive{
            get => isInteractive;
            set{
                if (isInteractive != value){
                    isInteractive = value;
                    OnInteractiveStateChange?.Invoke(isInteractive);
                }
            }
        }
        public bool IsMyTurn{
            get => isMyTurn;
            set{
                if (value != IsMyTurn){
                    isMyTurn = value;
                    OnTurnChange?.Invoke();
                }
            }
        }
        public int TimerRemainingSeconds{
            get => timerRemainingSeconds;
            set{
                if (value != timerRemainingSeconds){
                    timerRemainingSeconds = value;
                    OnTimerRemainingSecondsChange?.Invoke();
                }
            }
        }
        public event Action OnTurnsLeftChange;
        private bool isQueueInProcess = false;
        /// <summary>
        /// Unlike the other flags, this setter raises OnQueueProcessStateChange on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public bool IsQueueInProcess{
            get => isQueueInProcess;
            set{
                isQueueInProcess = value;
                OnQueueProcessStateChange?.Invoke();
            }
        }
        public event Action OnQueueProcessStateChange;
        
        // InteractionBlocked
        private bool isInteractionBlocked = false;
        /// <summary>
        /// Raises OnInteractionBlockChange only on a real change. Clear touches neither this flag
        /// nor IsQueueInProcess.
        /// </summary>
        public bool IsInteractionBlocked{
            get => isInteractionBlocked;
            set{
                if (value != isInteractionBlocked)
                {
                    isInteractionBlocked = value;
                    OnInteractionBlockChange?.Invoke();
                }
            }
        }
        public event Action OnInteractionBlockChange;

        #endregion

        #endregion
    }
}
