/*
 * Picks the background music theme from the player's location and whether they are fighting. Once
 * dependencies are ready, it fetches the location-to-theme index and reads the starting location
 * and combat flag from the game model. From then on it follows battle state changes and location
 * changes, all funnelled into UpdateLocationAndFightStatus. That method chooses the trip or fight
 * theme id and hands a cached theme to ThemePlayer at once or downloads it first. When the
 * location has no entry, it stops playback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Xml.Serialization;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.Locations.Main.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using static ZenbeRix.Common.SoundSystem.SoundController.ThemesXmlStructures;

namespace ZenbeRix.Common.SoundSystem.SoundController
{
    public class MusicController : MonoBehaviour, IAllReadyHandler, ICurrentLocationChangeResponder
    {
        [SerializeField]
        private AbstractConvergence _convergence;

        [SerializeField]
        private AbstractConvergence _locationsConvergence;

        [SerializeField]
        private bool _isDebug;

        private IMainHostNameProvider _mainProvider;

        private IXmlLoader _xmlLoader;

        private IGameModel _gameModel;

        private IGameStateChangeNotifier _gameStateChangeNotifier;

        private int _currentLocId;

        /// <summary>
        /// Starts at -1 before any theme is chosen; OnThemeDataLoaded compares each reply's id
        /// against it.
        /// </summary>
        private int _currentThemeId = -1;

        private bool _currentFightStatus;

        private ThemePlayer _themePlayer;

        private List<Loc> _locationThemesData;

        /// <summary>
        /// Theme documents keyed by theme id. Entries are never removed, so returning to a location
        /// passes the same instance again, which ThemePlayer.SetNewTheme recognises and skips.
        /// </summary>
        private Dictionary<int, LocationThemeDataRoot> _themesCache = new();

        private void Awake()
        {
            _convergence.Register(this);
            _locationsConvergence.Register(this);
        }

        private void Start()
        {
            _mainProvider = _convergence.Ask<IMainHostNameProvider>();
            _xmlLoader = _convergence.Ask<IXmlLoader>();
            // HandleAllReady reads _gameModel and _xmlLoader, so it relies on this Start having
            // run first.
            _gameModel = _convergence.Ask<IGameModelProvider>().GetGameModel();
            _gameStateChangeNotifier = _convergence.Ask<IGameStateChangeNotifier>();
            _themePlayer = GetComponent<ThemePlayer>();
        }

        private void OnDestroy()
        {
            _convergence?.Unregister(this);
            _locationsConvergence?.Unregister(this);
            _gameStateChangeNotifier?.RemoveStateComeListener(GameStates.Battle, OnBattleCome);
            _gameStateChangeNotifier?.RemoveStateGoneListener(GameStates.Battle, OnBattleGone);
        }

        public void HandleAllReady()
        {
            LoadThemesData(OnThemesDataLoaded);
        }

        private void OnThemesDataLoaded(LocationThemesDataRoot data)
        {
            // A document whose error attribute is not "0" leaves the index unset and adds no
            // battle listeners. Later location changes then only stop playback.
            if(data.Error != "0")
            {
                return;
            }

            _locationThemesData = data.Locs;
            // int.Parse throws if LocID is not a whole number; only an InCombat value of "1"
            // counts as fighting.
            UpdateLocationAndFightStatus(int.Parse(_gameModel.LocID), _gameModel.InCombat == "1");
            // Entering and leaving the battle state only flips the fight flag and keeps the current
            // location.
            _gameStateChangeNotifier.AddStateComeListener(GameStates.Battle, OnBattleCome);
            _gameStateChangeNotifier.AddStateGoneListener(GameStates.Battle, OnBattleGone);
        }

        private void OnBattleCome() => UpdateLocationAndFightStatus(_currentLocId, true);

        private void OnBattleGone() => UpdateLocationAndFightStatus(_currentLocId, false);

        public void RespondToCurrentLocationChange(int newLocationId, Vector2Int a)
        {
            // Ids of zero or below are ignored and the previous location stays in effect.
            if(newLocationId <= 0)
            {
                return;
            }
            UpdateLocationAndFightStatus(newLocationId, _currentFightStatus);
        }

        private void UpdateLocationAndFightStatus(int locId, bool fightStatus)
        {
            if (_isDebug)
            {
                Debug.LogError($"UpdateLocationAndFightStatus locId = {locId}, fightStatus = {fightStatus}");
            }

            _currentLocId = locId;
            _currentFightStatus = fightStatus;

            // Before the index has loaded the list is null and this yields null, so playback is
            // stopped.
            var currentTheme = _locationThemesData?.Find(loc => loc.Id == _currentLocId);
            if(currentTheme == null)
            {
                if (_isDebug)
                {
                    Debug.LogError($"Not find theme for loc {locId}");
                }

                _themePlayer.StopPlay();
                return;
            }

            // For example, a loc with trip 5 and fight 9 selects theme 9 while fighting and 5
            // otherwise.
            _currentThemeId = _currentFightStatus ? currentTheme.Fight : currentTheme.Trip;
            if (_themesCache.ContainsKey(_currentThemeId))
            {
                _themePlayer.SetNewTheme(_themesCache[_currentThemeId]);
            }
            else
            {
                LoadThemeData(_currentThemeId, OnThemeDataLoaded);
            }
        }

        private void OnThemeDataLoaded(int themeId, LocationThemeDataRoot data)
        {
            if (data.Error != "0")
            {
                return;
            }

            // The reply is cached even when it is no longer wanted, so a later visit to that theme
            // needs no download.
            _themesCache[themeId] = data;

            // If the state changed during the download, the late reply is stored but not played.
            // For example, theme 5 was requested and then 9, so the reply for 5 is only cached.
            if(themeId != _currentThemeId)
            {
                return;
            }

            _themePlayer.SetNewTheme(_themesCache[_currentThemeId]);
        }

        private void LoadThemesData(Action<LocationThemesDataRoot> onComplete)
        {
            // The index path from the game model has its %2F, %3F and %3D escapes turned back into
            // /, ? and =, and is appended to the main host URL; no error handler is passed.
            _xmlLoader.FetchAsync($"{_mainProvider.GetMainHostUrl()}{_gameModel.SoundThemeIndexXml.Replace("%2F", "/").Replace("%3F", "?").Replace("%3D", "=")}", (xDocument) =>
                    {
                        if(_isDebug)
                        {
                            Debug.LogError(xDocument.Root);
                        }

                        var serializer = new XmlSerializer(typeof(LocationThemesDataRoot));
                        var xmlData = (LocationThemesDataRoot)serializer.Deserialize(xDocument.CreateReader());
                        onComplete?.Invoke(xmlData);
                    }, errorHandler:null, false);
        }

        private void LoadThemeData(int id, Action<int, LocationThemeDataRoot> callback)
        {
            // Unlike the index, this URL gets no main host prefix and also decodes %3A to :. The
            // theme type and id are added after '&', so the decoded value must already carry a
            // query string.
            _xmlLoader.FetchAsync($"{_gameModel.SoundThemeData.Replace("%2F", "/").Replace("%3F", "?").Replace("%3D", "=").Replace("%3A", ":")}" +
                    $"&t=theme&id={id}", (xDocument) =>
                    {
                        if (_isDebug)
                        {
                            Debug.LogError(xDocument.Root);
                        }

                        var serializer = new XmlSerializer(typeof(LocationThemeDataRoot));
                        var xmlData = (LocationThemeDataRoot)serializer.Deserialize(xDocument.CreateReader());
                        callback?.Invoke(id, xmlData);
                    }, errorHandler:null, false);
        }
    }
}
