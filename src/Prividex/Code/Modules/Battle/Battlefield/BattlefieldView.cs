/*
 * Rebuilds the board from an IBattlefieldModel on every LateUpdate instead of reacting to model
 * events. Cells are created lazily as objects with an Image and a text child, updated only when
 * their text or sprite differs, and destroyed when their position leaves the model. Each Cell
 * forwards its pointer events to the view, which raises them with the cell position. Nothing is
 * drawn until SetModel is called; Shutdown drops the model and destroys every cell, and Run clears
 * the tutorial pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Modules.Tweener.Abstractions;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Battle.Battlefield {
    /// <summary>
    /// The board of one battlefield: a cell per position of the model, showing its chip, and the
    /// turn, timer and turns left. Pointer input on a cell is reported as cell coordinates; in a
    /// tutorial battle the view turns two clicks on neighbour cells into a swap for the
    /// IBattleSwapChipsUserInputResponders, within the model's move restriction.
    /// </summary>
    internal class BattlefieldView : MonoBehaviour, IBattlefieldView, IMouseDownOnCellNotifier {
        [SerializeField] private AbstractConvergence convergence;
        [SerializeField] private GameObject cellsContainer;
        [SerializeField] private Button refreshButton;
        [SerializeField] private GameObject battleWaiting;
        [SerializeField] private GameObject myTurnIndicator;
        [SerializeField] private TextMeshProUGUI turnField;
        [SerializeField] private TextMeshProUGUI timerField;
        [SerializeField] private TextMeshProUGUI turnsLeftField;

        /// <summary>
        /// While this is null, LateUpdate draws nothing and tutorial input is ignored.
        /// </summary>
        private IBattlefieldModel model;
        /// <summary>
        /// Keyed by model position, with at most one cell per position.
        /// </summary>
        private readonly Dictionary<Vector3Int, Cell> cells = new Dictionary<Vector3Int, Cell>();
        /// <summary>
        /// The first cell of a pending tutorial swap, or null when none is picked.
        /// </summary>
        private Vector3Int? tutorialPickedCell;

        internal ITweener Tweener { get; set; }

        internal event Action OnRefreshButtonClick;
        internal event Action<Vector3Int> OnMouseOverNewCell;
        public event Action<Vector3Int> OnMouseDownOnCell;
        internal event Action<Vector3Int> OnMouseUp;

        public bool ShowBattleWaiting { set => battleWaiting.SetActive(value); }

        private void Awake() {
            refreshButton.onClick.AddListener(() => OnRefreshButtonClick?.Invoke());
        }

        public void Run() {
            tutorialPickedCell = null;
        }

        public void SetModel(IBattlefieldModel battlefieldModel) {
            model = battlefieldModel;
        }

        public void Shutdown() {
            model = null;
            // Each cell is destroyed before the dictionary is cleared, so no cell object outlives
            // its entry.
            foreach (var cell in cells.Values) Destroy(cell.gameObject);
            cells.Clear();
        }

        /// <summary>
        /// Shows the model as it stands at the end of each frame: one cell per position, the chip's
        /// type and level, '*' on the selected chip and '!' on a prompted one or a cell the move
        /// restriction allows.
        /// </summary>
        private void LateUpdate() {
            if (model == null) return;
            var positions = model.PositionToChipDictionary;
            // ToList takes a snapshot so that removing from the dictionary does not break the
            // enumeration.
            foreach (var position in cells.Keys.Where(position => !positions.ContainsKey(position)).ToList()) {
                Destroy(cells[position].gameObject);
                cells.Remove(position);
            }
            foreach (var pair in positions) {
                if (!cells.TryGetValue(pair.Key, out var cell)) {
                    cell = new GameObject($"Cell_{pair.Key.x}_{pair.Key.y}").AddComponent<Cell>();
                    // Passing false keeps the new cell's local layout values instead of its world
                    // position.
                    cell.transform.SetParent(cellsContainer.transform, false);
                    // The back reference and position are what the Cell's pointer handlers report
                    // with.
                    cell.View = this;
                    cell.Position = pair.Key;
                    cell.Image = cell.gameObject.AddComponent<Image>();
                    cell.Text = new GameObject("chip").AddComponent<TextMeshProUGUI>();
                    cell.Text.transform.SetParent(cell.transform, false);
                    cells.Add(pair.Key, cell);
                }
                var chip = pair.Value;
                // The comparison with true turns a null MoveRestriction into not highlighted.
                var highlighted = chip.Prompt || model.MoveRestriction?.Contains(pair.Key) == true;
                // A chip of level 2 that is selected and prompted reads "<type> 2 * !". Level 0
                // shows the type alone, and an Empty chip shows only the markers.
                var text = chip.ChipType == ChipTypes.Empty ? "" : chip.ChipType + (chip.ChipLevel > 0 ? " " + chip.ChipLevel : "");
                text += (chip.IsSelected ? " *" : "") + (highlighted ? " !" : "");
                // Text and sprite are assigned only when they differ, so an unchanged cell is not
                // set again every frame.
                if (cell.Text.text != text) cell.Text.text = text;
                if (cell.Image.sprite != chip.Sprite) cell.Image.sprite = chip.Sprite;
            }
            myTurnIndicator.SetActive(model.IsMyTurn);
            // A negative turn number or turns-left count shows as blank.
            turnField.text = model.TurnNumber < 0 ? "" : model.TurnNumber.ToString();
            timerField.text = model.TimerRemainingSeconds.ToString();
            turnsLeftField.text = model.TurnsLeft < 0 ? "" : model.TurnsLeft.ToString();
        }

        private void HandleCellDown(Vector3Int position) => OnMouseDownOnCell?.Invoke(position);

        private void HandleCellEnter(Vector3Int position) => OnMouseOverNewCell?.Invoke(position);

        private void HandleCellUp(Vector3Int position) {
            // OnMouseUp is raised for every release, before any tutorial checks.
            OnMouseUp?.Invoke(position);
            if (model == null || !model.IsTutorialBattle || model.IsInteractionBlocked) return;
            var picked = tutorialPickedCell;
            var restriction = model.MoveRestriction;
            // Because && binds tighter than ||, any cell is allowed with no restriction. With a
            // restriction, the released cell and any picked cell must both be in it.
            var allowed = restriction == null || restriction.Contains(position) && (picked == null || restriction.Contains(picked.Value));
            // Swapping needs an allowed, orthogonal neighbour, where sqrMagnitude is 1. Picked
            // (2,3) then (3,3) swaps. Picked (2,3) then (4,3) makes (4,3) the new pick. Clicking
            // (2,3) again clears the pick.
            if (picked == null || picked == position || (picked.Value - position).sqrMagnitude != 1 || !allowed) {
                // A disallowed cell clears the pick instead of moving it.
                tutorialPickedCell = allowed && picked != position ? position : (Vector3Int?)null;
                model.SelectChipInCell(tutorialPickedCell);
                return;
            }
            tutorialPickedCell = null;
            model.SelectChipInCell(null);
            // The picked cell comes first and the released cell second; both are cast to byte.
            convergence.AskAll<IBattleSwapChipsUserInputResponder>().ForEach(responder =>
                responder.RespondToSwapChipsUserInput((byte)picked.Value.x, (byte)picked.Value.y, (byte)position.x, (byte)position.y));
        }

        /// <summary>
        /// One cell of the board; the pointer acts on it.
        /// </summary>
        internal class Cell : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler {
            /// <summary>
            /// Filled in by LateUpdate when it creates the cell.
            /// </summary>
            internal BattlefieldView View;
            internal Vector3Int Position;
            internal Image Image;
            internal TextMeshProUGUI Text;

            public void OnPointerDown(PointerEventData eventData) => View.HandleCellDown(Position);

            public void OnPointerUp(PointerEventData eventData) => View.HandleCellUp(Position);

            public void OnPointerEnter(PointerEventData eventData) => View.HandleCellEnter(Position);
        }
    }
}
