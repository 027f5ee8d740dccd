/*
 * Creates floating name labels for shown actors of the Mob, Boss and NPC races and publishes which
 * actor is under the mouse. Start subscribes to additions and removals in the shown graphics
 * dictionary, to create and destroy labels. It also subscribes to additions in the alpha
 * dictionary to recolour labels, and to hover coordinates. _showedNames links each actor view to
 * its label, so each view gets at most one label.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class MobsNames : MonoBehaviour
    {
        [SerializeField] private MyGrid _grid;
        [SerializeField] private IntValue _heroLevel;
        [SerializeField] private GameObject _mobNamePrefab;
        [SerializeField] private IActorViewLoadableGraphicReactiveDictionaryValue _showedGraphics;
        [SerializeField] private IActorViewFloatReactiveDictionaryValue _showedGraphicsAlphas;
        [SerializeField] private GameObject _mobNamesLayer;
        [SerializeField] private float _colorsCoeff = .9f;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverGlobalGridCoords;
        [SerializeField] private IntReactiveStatelessValue _cellOverMobIdValue;

        private Dictionary<IActorView, GameObject> _showedNames = new Dictionary<IActorView, GameObject>();
        private IDisposable _cellMouseOverGlobalGridCoordsCt;
        private IDisposable _showedGraphicAddCt;
        private IDisposable _showedGraphicRemoveCt;
        private IDisposable _showedGraphicAlphasAddCt;

        private void Start()
        {
            _cellMouseOverGlobalGridCoordsCt ??= _cellMouseOverGlobalGridCoords.ReactiveValue.Subscribe(onMouseOverCell);
            // Only these three races get labels; views of other races pass through the filters
            // unnoticed.
            _showedGraphicAddCt ??= _showedGraphics.Value.ObserveAdd()
                .Where(kvp => kvp.Key.Race == ActorRace.Mob ||
                              kvp.Key.Race == ActorRace.Boss ||
                              kvp.Key.Race == ActorRace.NPC).Subscribe(mobAdded);
            _showedGraphicRemoveCt ??= _showedGraphics.Value.ObserveRemove()
                .Where(kvp => kvp.Key.Race == ActorRace.Mob ||
                              kvp.Key.Race == ActorRace.Boss ||
                              kvp.Key.Race == ActorRace.NPC).Subscribe(mobRemoved);
            _showedGraphicAlphasAddCt ??= _showedGraphicsAlphas.Value.ObserveAdd()
                .Where(kvp => kvp.Key.Race == ActorRace.Mob ||
                              kvp.Key.Race == ActorRace.Boss ||
                              kvp.Key.Race == ActorRace.NPC).Subscribe(onAlphaChanged);
        }

        /// <summary>
        /// Searches every shown view, not only mobs, and publishes the first id found on the
        /// hovered cell, or 0 when none is there. Each MobName compares this id with its own.
        /// </summary>
        private void onMouseOverCell(Vector2Int mouseGlobalPos)
        {
            foreach (var (actorView, loadableGraphic) in _showedGraphics.Value)
            {
                if (actorView.GetGlobalGridPosition() == mouseGlobalPos)
                {
                    _cellOverMobIdValue.Publish.Invoke(actorView.Id);
                    return;
                }
            }
            
            _cellOverMobIdValue.Publish.Invoke(0);
        }

        /// <summary>
        /// Only add events on the alpha dictionary reach here; a view without a label is ignored.
        /// </summary>
        private void onAlphaChanged(DictionaryAddEvent<IActorView, float> addEvent)
        {
            var graphicContainer = addEvent.Key;
            if (_showedNames.ContainsKey(graphicContainer))
            {
                var namingGO = _showedNames[graphicContainer];
                namingGO.GetComponent<TMPro.TextMeshPro>().color = getColor(graphicContainer, addEvent.Value);
            }
        }

        /// <summary>
        /// The colour depends on actor level minus hero level: -3 or less is gray, -2 to 0 green, 1
        /// to 2 orange and 3 or more red. Each channel is scaled by _colorsCoeff, and alpha is
        /// passed through. Example: hero 10 and mob 12 give delta 2, and with the default 0.9 the
        /// colour is (0.9, 0.365625, 0.14765625).
        /// </summary>
        private Color getColor(IActorView actor, float alpha)
        {
            var actorLevelDelta = actor.Level - _heroLevel.Value;
            if (actorLevelDelta <= -3)
                return new Color(.53125f * _colorsCoeff, .53125f * _colorsCoeff, .53125f * _colorsCoeff, alpha);
            if (actorLevelDelta >= -2 && actorLevelDelta <= 0)
                return new Color(0 * _colorsCoeff, 1 * _colorsCoeff, 0 * _colorsCoeff, alpha);
            if (actorLevelDelta >= 1 && actorLevelDelta <= 2)
                return new Color(1 * _colorsCoeff, .40625f * _colorsCoeff, .1640625f * _colorsCoeff, alpha);
            return new Color(1 * _colorsCoeff, 0 * _colorsCoeff, 0 * _colorsCoeff, alpha);
        }

        private void mobAdded(DictionaryAddEvent<IActorView, LoadableGraphic> addEvent)
        {
            var mobContainer = addEvent.Key;
            // A repeated add event for the same view is ignored.
            if (!_showedNames.ContainsKey(mobContainer))
            {
                var mobGraphics = addEvent.Value;
                var mobNamingGO = Instantiate(_mobNamePrefab);
                var namingText = mobNamingGO.GetComponent<TMPro.TextMeshPro>();
                mobNamingGO.GetComponent<MobName>().MobId = mobContainer.Id;
                namingText.text = $"{mobContainer.Name} [{mobContainer.Level}]";
                _grid.PlaceOnGrid(mobContainer.GetGlobalGridPosition(), mobNamingGO.transform);
                // The local transform is reset after placement, and the vertical lift below is
                // applied on top of that.
                mobNamingGO.transform.SetLocalDefaults();
                mobNamingGO.SetActive(true);
                // Raised above the graphic by the area height of its first scene, sequence and
                // bit.
                mobNamingGO.transform.localPosition += Vector3.up * mobGraphics.Scenes[0].Sequences[0].Bits[0].Area.Height;
                _showedNames.Add(mobContainer, mobNamingGO);
            }
        }

        private void mobRemoved(DictionaryRemoveEvent<IActorView, LoadableGraphic> removeEvent)
        {
            var mobContainer = removeEvent.Key;
            if (_showedNames.ContainsKey(mobContainer))
            {
                var mobNamingGO = _showedNames[mobContainer];
                // Removed from the map before destroying, so the dictionary never points at a
                // destroyed label.
                _showedNames.Remove(mobContainer);
                Destroy(mobNamingGO);
            }
        }
    }
}
