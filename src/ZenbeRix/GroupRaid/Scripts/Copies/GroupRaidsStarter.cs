using System.Xml.Linq;
using System.Linq;
using UnityEngine;
using Prividex.Code.Common.Interfaces;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.UI.Management.Abstractions;

namespace ZenbeRix.GroupRaid.Scripts
{
    /// <summary>
    /// Opens the group raid window whenever the game state changes and the loaded location asks for
    /// a group.
    /// </summary>
    public class GroupRaidsStarter : MonoBehaviour
    {
        [SerializeField] private AbstractConvergence _convergence;

        private IUiManager _uiManager;
        private IGameStateChangeNotifier _gameStateChangeNotifier;
        private IGameModelProvider _gameModelProvider;

        void Awake()
        {
            // Registered in Awake so others can Ask for it before any Start runs.
            _convergence.Register(this);
        }

        void Start()
        {
            _uiManager = _convergence.Ask<IUiManager>();
            _gameModelProvider = _convergence.Ask<IGameModelProvider>();
            _gameStateChangeNotifier = _convergence.Ask<IGameStateChangeNotifier>();
            // The handler is never unsubscribed in this class.
            _gameStateChangeNotifier.OnGameStateChange += OnGameStateChange;
        }

        // OnGameStateChange вызывается после любого изменения состояния; смотрим,
        // нет ли в загруженной локации поля <param name="group_init">, у которого <value> не равен нулю.
        // Если есть - показываем окно инициализации группы, если нет - пропускаем.
        private void OnGameStateChange(GameStates stateWas, GameStates stateNow)
        {
            // Окно уже открыто, нет смысла проверять, нужно ли оно
            if(_uiManager.IsUiTypeOpen(Uis.GroupRaids))
            {
                // Already open, so there is no need to check the location again.
                return;
            }

            var document = _gameModelProvider.GetGameModel().RawData;
            // Each step is null-conditional, so a missing left_frame, fv or root leaves inits null
            // and nothing opens. Only the first param named group_init is read.
            var inits = document?.Root?.Element("left_frame")?.Element("fv")?.Elements("param").ToList();
            var needGroup = inits?.Find(element => element?.Element("name")?.Value == "group_init")?.Element("value")?.Value;

            // A missing, empty or "0" value means no group is needed; any other string, including
            // non-numeric, opens the window.
            if(!string.IsNullOrEmpty(needGroup) && needGroup != "0")
            {
                _uiManager.OpenArbitraryUi(Uis.GroupRaids);
            }
        }
    }
}
