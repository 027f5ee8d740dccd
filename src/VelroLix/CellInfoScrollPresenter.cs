/*
 * Shows a popup describing the actors in a right-clicked grid cell and lets the player either walk
 * there or close it. Start splits the actors into a hero-side group and an opposing group, sorts
 * the hero side first, then sizes the panel and fills the header and rows from the same ordered
 * groups. GoToCell rebuilds that grouping, publishes whether the opposing group is present, and
 * publishes the clicked cell as _pointB. Both Start's cancel button and GoToCell end in Close,
 * which asks the UI manager to remove this instance.
 */
using System;
using System.Linq;
using Prividex.Code.Common.Interfaces.UI;
using TMPro;
using UnityEngine;
using Prividex.Scripts.Extensions;
using Prividex.Code.Modules.UI.Management.Abstractions;

namespace VelroLix
{
    public class CellInfoScrollPresenter : MonoBehaviour
    {
        [SerializeField] private CellInfoActorStructArrayValue _data;
        [SerializeField] private Vector2IntValue _rightClickedGlobalPosition;
        [SerializeField] private Vector2IntValue _pointB;
        [SerializeField] private Vector2IntValue _pointA;
        [SerializeField] private ActorRaceValue _heroRace;
        [SerializeField] private GameObject _view;
        [SerializeField] private CellInfoScrollHeaderView _headerView;
        [SerializeField] private CellInfoScrollRowsView _rowsView;
        [SerializeField] private RectTransform _goToCellButtonRect;
        [SerializeField] private RectTransform _closeButtonRect;
        [SerializeField] private TextMeshProUGUI _goToCellCaption;
        [SerializeField] private TextMeshProUGUI _cancelCaption;
        [SerializeField] private BoolValue _playerKnowsThatHeIsGoingToFight;
        [SerializeField] private float _standardWidth = 241f;
        [SerializeField] private float _wideWidth = 401f;
        [SerializeField] private ConvergenceConnectorValue _convergence;

        private void Start()
        {
            _view.SetActive(true);
            // The key is true for the hero side: the hero's own race, plus Rogue when the hero is
            // Big or Bandit otherwise. For example, with a Big hero and actors Big, Rogue and
            // Bandit, the true group holds Big and Rogue and the false group holds Bandit.
            // OrderByDescending puts the true group first, and the row views rely on that order.
            var group = _data.Value.GroupBy(d => d.Race == _heroRace.Value ||
                                                 (
                                                     _heroRace.Value == ActorRace.Big
                                                         ? d.Race == ActorRace.Rogue
                                                         : d.Race == ActorRace.Bandit
                                                 )
                            )
                            .OrderByDescending(d => d.Key)
                            .ToArray();
            // It is a battle only when both keys are present. With no actors at all, group is
            // empty and countArray.Max() below throws.
            var isBattle = group.Count() > 1;
            var countArray = group.Select(g => g.Count());
            _headerView.Initialize(isBattle, group.Select(g => g.Key).ToArray(), countArray.ToArray());
            _rowsView.Initialize(isBattle, group);
            // Height grows by 16 per entry in the larger group. For example, 3 allies and 5
            // opponents give 111 + 5 * 16 = 191, at the wide width.
            _view.GetComponent<RectTransform>().sizeDelta = new Vector2(isBattle ? _wideWidth : _standardWidth, 111 + countArray.Max() * 16);

            // When _pointA already equals the clicked cell, there is nowhere to go, so only the
            // close button remains, moved to the anchored origin.
            if (_pointA.Value == _rightClickedGlobalPosition.Value) {
                _goToCellButtonRect.gameObject.SetActive(false);
                _closeButtonRect.anchoredPosition = Vector2.zero;
            } else {
                // The caption mentions fighting when any group has a false key, meaning opponents
                // are in the cell.
                _goToCellCaption.text = group.Any(g => !g.Key) ? _convergence.GetLocalizedString("LocationClient.GameGridCellDetailsForm_labelGoAndFight") : _convergence.GetLocalizedString("LocationClient.GameGridCellDetailsForm_labelGo");
            }
            _cancelCaption.text = _convergence.GetLocalizedString("LocationClient.GameGridCellDetailsForm_labelCancel");
        }

        public void Close()
        {
            // The UI manager is obtained from the convergence connector on each call, not cached.
            var uiManager = _convergence.Value.Ask<IUiManager>();
            uiManager.CloseUiInstance(gameObject);
        }

        public void GoToCell()
        {
            var group = _data.Value.GroupBy(d => d.Race == _heroRace.Value ||
                                                 (
                                                     _heroRace.Value == ActorRace.Big
                                                         ? d.Race == ActorRace.Rogue
                                                         : d.Race == ActorRace.Bandit
                                                 )
                            )
                            .OrderByDescending(d => d.Key)
                            .ToArray();
            // The fight flag is published before the destination. It is true only when an opposing
            // group exists.
            _playerKnowsThatHeIsGoingToFight.Publish(group.Where(g => !g.Key).Any());
            
            _pointB.Publish(_rightClickedGlobalPosition.Value);
            Close();
        }
    }
}
