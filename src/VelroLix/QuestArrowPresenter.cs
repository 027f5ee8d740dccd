/*
 * Drives the quest direction arrow. Start waits for a non-null map graph and then a non-zero
 * active location before wiring the subscriptions. Reload commands, the preloader hiding and a
 * matching bonus action each refetch the waypoint XML. A coordinate change while the preloader is
 * hidden redraws from the cached model, and the preloader showing hides the view. loadModel
 * deserializes the XML into QuestArrowWaypoints and calls showTheWay. showTheWay toggles the view,
 * publishes whether the arrow shows, resets the arrowed art to 0 when there is nothing to point
 * at, and otherwise hands the waypoints to the pointer.
 */
using System;
using System.Xml.Serialization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Xml;
using VelroLix.Chat.Interfaces;
using VelroLix.Markup;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class QuestArrowPresenter : ConvergedMonoBehaviour
    {
        [SerializeField] private GameObject _viewGO;
        [SerializeField] private UnitReactiveStatelessValue _commandsToCheckOutWaypointsScript;
        [SerializeField] private QuestArrowBlinker _blinker;
        [SerializeField] private QuestArrowPointer _pointer;
        [SerializeField] private Vector2IntValue _globalCoordinates;
        [SerializeField] private IntReactiveStatefulValue _activeLocationId;
        [SerializeField] private BoolReactiveStatefulValue _locationPreloaderIsShowing;
        [SerializeField] private BoolReactiveStatefulValue _arrowIsShowing;
        [SerializeField] private JsActionReactiveValueSubscriberInterfaceInterfaceContainer _bonuses;
        [SerializeField] private IntReactiveStatefulValue _arrowedArt;
        [SerializeField] private NewLocationGraphValue _mapGraph;

        /// <summary>
        /// Stays null until the first fetch succeeds, and showTheWay treats null as having no
        /// arrow.
        /// </summary>
        private QuestArrowWaypoints _currentModel;
        private IMainHostNameProvider mainProvider;
	    private XmlDataProvider xmlProvider;

        /// <summary>
        /// Publishes the waypoint reload command, which calls loadModel once Start has wired the
        /// subscriptions.
        /// </summary>
        public void test()
        {
            _commandsToCheckOutWaypointsScript.Publish(Unit.Default);            
        }

        /// <summary>
        /// Providers are resolved in Awake so that loadModel, reached only after Start's
        /// subscriptions, can use them.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
        }

        private void Start()
        {
            // ObserveEveryValueChanged polls the graph value. Take(1) makes the nested wiring run
            // once, as soon as a graph exists.
            _mapGraph.ObserveEveryValueChanged(mg => mg.Value).Where(v => v != null).Take(1).Subscribe(_____ =>
            {
                // Take(1) keeps the subscriptions from being wired again if the location id
                // changes later.
                _activeLocationId.ReactiveValue.Where(v => v != 0).Take(1).Subscribe(___ =>
                {
                    // Skip(1) drops the first observed coordinate, so only actual moves redraw.
                    // Moves made while the preloader shows are ignored.
                    _globalCoordinates.ObserveEveryValueChanged(c => c.Value).Skip(1).Where(_ => _locationPreloaderIsShowing.Value == false).Subscribe(__ => showTheWay());                
                    _commandsToCheckOutWaypointsScript.ReactiveValue.Subscribe(_ => loadModel());
                    _locationPreloaderIsShowing.ReactiveValue.Where(b => !b).Skip(0).Subscribe(_ => loadModel());
                    _locationPreloaderIsShowing.ReactiveValue.Where(b => b).Subscribe(_ => _viewGO.SetActive(false));
                    // Only a bonus with exactly two parameters, custom_action then
                    // reload_quest_waypoints, triggers a refetch.
                    _bonuses.Interface.ReactiveValue.Where(bonus => bonus.Parameters.Count == 2 && bonus.Parameters[0] == "custom_action" && bonus.Parameters[1] == "reload_quest_waypoints").Subscribe(_ => loadModel());
                });
            });
        }

        private void loadModel()
        {
            // A relative path joined to the main host URL.
            string url = "xml/questxml.php?t=quest_waypoints";
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + url, xDocument =>
            {
                // A missing or empty document returns early and keeps the previously cached model.
                if (xDocument?.Root == null || string.IsNullOrEmpty(xDocument.Root.ToString())) return;
                var model = (XmlModels.Location.QuestArrow.Root)new XmlSerializer(typeof(XmlModels.Location.QuestArrow.Root)).Deserialize(xDocument.CreateReader());
                _currentModel = new QuestArrowWaypoints(model);
                showTheWay();
                // The blinker runs only when the fetched model has at least one waypoint.
                if (_currentModel.Waypoints != null && _currentModel.Waypoints.Length > 0)
                {
                    _blinker.Blink();
                }
            }, error =>
            {
                Debug.LogError("QuestArrowPresenter: XML document  failed to load, sorry. " + error);
            });
        }
        
        private void showTheWay()
        {
            // With no model yet, the arrowed art is reset but the view's visibility is left
            // unchanged.
            if (_currentModel == null)
            {
                _arrowedArt.Publish(0);
                return;
            }
            var show = _currentModel.Waypoints != null && _currentModel.Waypoints.Length > 0;
            _viewGO.SetActive(show);
            _arrowIsShowing.Publish(show);
            if (show == false)
            {
                _arrowedArt.Publish(0);
                return;
            }
            _pointer.Point(_currentModel.Waypoints);
        }
    }
    
    /// <summary>
    /// Converts the deserialized XML root into typed fields. Waypoints stays null when the XML has
    /// no Waypoints element, which showTheWay treats the same as an empty list.
    /// </summary>
    class QuestArrowWaypoints
    {
        public Waypoint[] Waypoints { get; set; }
        public int Id { get; set; }
        public string Status { get; private set; }
        public bool Active { get; private set; }
        
        public QuestArrowWaypoints(XmlModels.Location.QuestArrow.Root rawData)
        {
            Id = rawData.Id.ToInt32();
            Status = rawData.Status;
            Active = rawData.Active.ToBool();
            if (rawData.Waypoints != null)
            {
                Waypoints = new Waypoint[rawData.Waypoints.Waypoint.Count];
                for (int i = 0; i < Waypoints.Length; i++)
                    Waypoints[i] = new Waypoint(rawData.Waypoints.Waypoint[i]);    
            }
        }
    }
    
    /// <summary>
    /// Typed copy of one XML waypoint, with every field converted through ToInt32.
    /// </summary>
    class Waypoint
    {
        public Waypoint(XmlModels.Location.QuestArrow.Waypoint waypoint)
        {
            QuestActive = waypoint.QuestActive.ToInt32();
            QuestWayLvl = waypoint.QuestWayLvl.ToInt32();
            QuestWayLocX = waypoint.QuestWayLocX.ToInt32();
            QuestWayLocY = waypoint.QuestWayLocY.ToInt32();
            QuestWayCoords = waypoint.QuestWayCoords.ToInt32();
            QuestWayBotType = waypoint.QuestWayBotType.ToInt32();
        }
        public int QuestActive { get; set; }
        public int QuestWayLvl { get; set; }
        public int QuestWayLocX { get; set; }
        public int QuestWayLocY { get; set; }
        public int QuestWayCoords { get; set; }
        public int QuestWayBotType { get; set; }

        /// <summary>
        /// Includes only the location x/y and coords fields.
        /// </summary>
        public override string ToString()
        {
            return $"x: {QuestWayLocX}; y: {QuestWayLocY}; coords: {QuestWayCoords}";
        }
    }
}
