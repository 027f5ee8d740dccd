/*
 * Gives code across the scene static access to services held by one AbstractConvergence component.
 * Objects offer themselves through Register, which queues them until a Shortcuts component wakes
 * and then forwards them to that component's convergence. Static properties forward to instance
 * getters that Ask the convergence and cache what it returns. The static _instance and
 * _registerQueue are the only shared state, and Awake must have run before any static property,
 * UnRegister or getter is used. The caches live on the instance, so a newly woken Shortcuts starts
 * with every cache empty and asks its own convergence again.
 */
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.Pool.Abstractions;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.CharacterInfo;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.Abstractions.UI.YesNoWindow;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.Locations.Interactions.Abstractions;
using Prividex.Code.Modules.NotificationsSettings.Abstractions;
using Prividex.Code.Modules.Purchasing.Abstractions;
using Prividex.Code.Modules.Purchasing.PurchaseUIMediator.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.AbilobuffInfo.Abstractions;
using Prividex.Code.Modules.UI.Clans.Abstractions;
using Prividex.Code.Modules.UI.ExternalImageDisplay.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using IClans = Prividex.Code.Modules.UI.Clans.Abstractions.IClans;
using ICurrentPlayerModelProvider = Prividex.Code.Common.Interfaces.PlayerData.ICurrentPlayerModelProvider;

namespace ZenbeRix.Common.Universal
{
	/// <summary>
	/// Static access point to services held by the scene's convergence. Every static property goes
	/// through _instance, so reading one before this component's Awake has run throws a
	/// NullReferenceException.
	/// </summary>
	public class Shortcuts : MonoBehaviour
	{
		/// <summary>
		/// Holds objects registered before any instance exists. Awake drains it, so nothing waits
		/// here once an instance with a convergence is live.
		/// </summary>
		private static List<object> _registerQueue = new List<object>();
		/// <summary>
		/// Register checks both this field and its convergence for null before forwarding.
		/// UnRegister, Awake's loop and every static property check neither, so they rely on an
		/// instance whose convergence is set.
		/// </summary>
		private static Shortcuts _instance;

		/// <summary>
		/// Assigned in the Inspector. It is the only route to services: every getter, Register once
		/// an instance exists, UnRegister and the queue drain in Awake all go through it.
		/// </summary>
		[SerializeField]
		private AbstractConvergence _convergence;
		/// <summary>
		/// Cache fields, one per cached getter below. Each starts null and is filled by its getter
		/// the first time the convergence returns a non-null answer. The responder list has no
		/// field here because it is fetched fresh on every call.
		/// </summary>
		private IUiManager _uiManager;
		private IRawLocalizationDataProvider _rawLocalizationDataProvider;
		private ICurrentPlayerModelProvider _currentPlayerModelProvider;
		private IMessageDisplay _messageDisplay;
		private IMainHostNameProvider _mainHostNameProvider;
		private IStaticsHostUrlProvider _staticHostUrlProvider;
		private IXmlLoader _xmlLoader;
		private ITexturesFactory _texturesFactory;
		private IPool _pool;
		private IItemsFactory _itemsFactory;
		private IItemModelsFactory _itemModelsFactory;
		private IGlobalPreloader _globalPreloader;
		private IGameStateChangeNotifier _gameStateChangeNotifier;
		private IGameModelProvider _gameModelProvider;
		private ICharacterInfoLauncher _characterInfoLauncher;
		private ICurrentPlayerModelUpdater _currentPlayerModelUpdater;
		private IGameStateChangeChecker _gameStateChangeChecker;
		private IMouseCursorController _mouseCursorController;
		private ZenbeRix.Common.Scripts.HTMLGameObjectBuilder.IHTMLGameObjectBuilder htmlGameObjectBuilder;
		private IPurchaseController _purchaseController;
		private IItemsInfoProvider _itemsInfoProvider;
		private IYesNoWindow _yesNoWindow;
		private IPurchaseUIMediator _purchaseUIMediator;
		private ITweener _tweener;
		private INotificationsSettingsModelProvider _notificationsSettingsModelProvider;
		private ZenbeRix.TempEffects.Scripts.ITempEffectItemInfoManager _tempEffectItemInfoManager;
		private IAbilobuffInfo _abilobuffInfo;
		private IExternalImageDisplay _externalImageDisplay;
		private ILocalizationService _localizationService;
		private IItemCustomActions _itemCustomActions;
		private IBugReporter _bugReporter;
		private ISimpleHintManager _simpleHintManager;
		private IClans _clans;

		/// <summary>
		/// Each static property forwards to the instance getter of the same service. For example,
		/// the first read of XmlLoader calls GetXmlLoader, finds _xmlLoader null, stores the result
		/// of Ask&lt;IXmlLoader&gt;() and returns it; a second read finds the field set and returns
		/// it without asking.
		/// </summary>
		public static IUiManager UIManager => _instance.GetUIManager();
		public static IRawLocalizationDataProvider Localization => _instance.GetLocalization();
		public static ICurrentPlayerModelProvider CurrentPlayer => _instance.GetCurrentPlayer();
		public static IMessageDisplay MessageDisplay => _instance.GetMessageDisplay();
		public static IMainHostNameProvider MainHost => _instance.GetMainHost();
		public static IStaticsHostUrlProvider StaticHost => _instance.GetStaticHost();
		public static IXmlLoader XmlLoader => _instance.GetXmlLoader();
		public static ITexturesFactory TexturesFactory => _instance.GetTexturesFactory();
		public static IPool Pool => _instance.GetPool();
		public static IItemsFactory ItemsFactory => _instance.GetItemsFactory();
		public static IItemModelsFactory ItemModelsFactory => _instance.GetItemModelsFactory();
		public static IGlobalPreloader GlobalPreloader => _instance.GetGlobalPreloader();
		public static IGameStateChangeNotifier GameStateChangeNotifier => _instance.GetGameStateChangeNotifier();
		public static IGameModelProvider GameModelProvider => _instance.GetGameModelProvider();
		public static ICharacterInfoLauncher CharacterInfoLauncher => _instance.GetCharacterInfoLauncher();
		public static ICurrentPlayerModelUpdater CurrentPlayerModelUpdater => _instance.GetCurrentPlayerModelUpdater();
		public static IGameStateChangeChecker GameStateChangeChecker => _instance.GetGameStateChangeChecker();
		public static IMouseCursorController MouseCursorController => _instance.GetMouseCursorController();
		public static ZenbeRix.Common.Scripts.HTMLGameObjectBuilder.IHTMLGameObjectBuilder HTMLGameObjectBuilder => _instance.GetHTMLGameObjectBuilder();
		public static IPurchaseController PurchaseController => _instance.GetPurchaseController();
		public static IItemsInfoProvider ItemsInfoProvider => _instance.GetItemsInfoProvider();
		public static IYesNoWindow YesNoWindow => _instance.GetYesNoWindow();
		public static IPurchaseUIMediator PurchaseUIMediator => _instance.GetPurchaseUIMediator();
		public static ITweener Tweener => _instance.GetTweener();
		public static INotificationsSettingsModelProvider NotificationsSettingsModelProvider => _instance.GetNotificationsSettingsModelProvider();
		public static ZenbeRix.TempEffects.Scripts.ITempEffectItemInfoManager TempEffectItemInfoManager => _instance.GetTempEffectItemInfoManager();
		public static IAbilobuffInfo AbilobuffInfo => _instance.GetAbilobuffInfo();
		public static IExternalImageDisplay ExternalImageDisplay => _instance.GetExternalImageDisplay();
		public static ILocalizationService LocalizationService => _instance.GetLocalizationService();
		public static IItemCustomActions ItemCustomActions => _instance.GetItemCustomActions();
		public static IBugReporter BugReporter => _instance.GetBugReporter();
		/// <summary>
		/// Unlike its neighbours, each read of this property goes to AskAll, so two reads may
		/// return different sets of responders.
		/// </summary>
		public static List<IStopPlayerMovementInstructionResponder> StopPlayerMovementInstructionResponder => _instance.GetStopPlayerMovementInstructionResponder();
		public static ISimpleHintManager SimpleHintManager => _instance.GetSimpleHintManager();
		public static IClans Clans => _instance.GetClans();

		/// <summary>
		/// Registers with the live convergence when there is one, otherwise queues the object for
		/// the next Awake. Callers may therefore register from their own Awake regardless of script
		/// order.
		/// </summary>
		public static void Register(object objectToRegister)
		{
			// If the _instance is set, then we try to register with the convergence
			if (_instance?._convergence != null)
				_instance._convergence.Register(objectToRegister);
			// Otherwise, it is queued to be registered to the _instance convergence during the _instance's Awake.
			else
				_registerQueue.TryAdd(objectToRegister);
		}

		/// <summary>
		/// Unlike Register this has no queue or null check, so it needs an instance with a
		/// convergence already set.
		/// </summary>
		public static void UnRegister(object objectToUnRegister) =>
			_instance._convergence.Unregister(objectToUnRegister);

		/// <summary>
		/// The instance is published before the queue is drained, so an object that registers while
		/// being registered goes straight to the convergence instead of into the list being
		/// iterated.
		/// </summary>
		private void Awake()
		{
			// Assigned without checking for an existing instance, so if two Shortcuts components
			// wake, the later one replaces the earlier. From then on, static properties read the
			// later one's convergence and its caches, which start empty.
			_instance = this;

			// Queued objects reach the convergence in the order they were registered.
			foreach (var obj in _registerQueue) _convergence.Register(obj);
			// Cleared after the loop instead of removing items inside it, because changing a
			// List<T> while a foreach walks it throws InvalidOperationException. Once cleared, the
			// queue stays empty for as long as this instance and its convergence are set, since
			// Register then forwards directly.
			_registerQueue.Clear();
		}

		/// <summary>
		/// Each getter below asks the convergence once and then caches the answer. A null answer is
		/// not cached, so the next call asks again. A non-null answer is kept even if that service
		/// is later unregistered.
		/// </summary>
		public IUiManager GetUIManager()
		{
			// If the UI manager registers after the first call, that call returns null; the next
			// call asks again, gets the manager and keeps it from then on.
			if (_uiManager == null) _uiManager = _convergence.Ask<IUiManager>();

			return _uiManager;
		}

		/// <summary>
		/// Returns the raw localization data provider. It is cached separately from
		/// GetLocalizationService, so the two can be resolved at different times and never share an
		/// answer.
		/// </summary>
		public IRawLocalizationDataProvider GetLocalization()
		{
			if (_rawLocalizationDataProvider == null) _rawLocalizationDataProvider = _convergence.Ask<IRawLocalizationDataProvider>();

			return _rawLocalizationDataProvider;
		}

		public ICurrentPlayerModelProvider GetCurrentPlayer()
		{
			if (_currentPlayerModelProvider == null) _currentPlayerModelProvider = _convergence.Ask<ICurrentPlayerModelProvider>();

			return _currentPlayerModelProvider;
		}

		public IMessageDisplay GetMessageDisplay()
		{
			if (_messageDisplay == null) _messageDisplay = _convergence.Ask<IMessageDisplay>();

			return _messageDisplay;
		}

		/// <summary>
		/// LoadingUtils prefixes every Get and Post url with this provider's main host url, so a
		/// null answer here makes those calls throw when they read the url.
		/// </summary>
		public IMainHostNameProvider GetMainHost()
		{
			if (_mainHostNameProvider == null) _mainHostNameProvider = _convergence.Ask<IMainHostNameProvider>();

			return _mainHostNameProvider;
		}

		/// <summary>
		/// LoadingUtils prefixes texture paths and sequence paths with this provider's url. A null
		/// answer makes those loads throw instead of reaching their error handlers.
		/// </summary>
		public IStaticsHostUrlProvider GetStaticHost()
		{
			if (_staticHostUrlProvider == null) _staticHostUrlProvider = _convergence.Ask<IStaticsHostUrlProvider>();

			return _staticHostUrlProvider;
		}

		/// <summary>
		/// LoadingUtils.Get and LoadingUtils.Post fetch through the loader returned here, so both
		/// depend on it being registered before their first call.
		/// </summary>
		public IXmlLoader GetXmlLoader()
		{
			if (_xmlLoader == null) _xmlLoader = _convergence.Ask<IXmlLoader>();

			return _xmlLoader;
		}

		/// <summary>
		/// LoadingUtils.LoadTextureDataFromStaticHost requests textures through this factory.
		/// </summary>
		public ITexturesFactory GetTexturesFactory()
		{
			if (_texturesFactory == null) _texturesFactory = _convergence.Ask<ITexturesFactory>();

			return _texturesFactory;
		}

		public IPool GetPool()
		{
			if (_pool == null) _pool = _convergence.Ask<IPool>();

			return _pool;
		}

		public IItemsFactory GetItemsFactory()
		{
			if (_itemsFactory == null) _itemsFactory = _convergence.Ask<IItemsFactory>();

			return _itemsFactory;
		}

		public IItemModelsFactory GetItemModelsFactory()
		{
			if (_itemModelsFactory == null) _itemModelsFactory = _convergence.Ask<IItemModelsFactory>();

			return _itemModelsFactory;
		}

		public IGlobalPreloader GetGlobalPreloader()
		{
			if (_globalPreloader == null) _globalPreloader = _convergence.Ask<IGlobalPreloader>();

			return _globalPreloader;
		}

		public IGameStateChangeNotifier GetGameStateChangeNotifier()
		{
			if (_gameStateChangeNotifier == null) _gameStateChangeNotifier = _convergence.Ask<IGameStateChangeNotifier>();

			return _gameStateChangeNotifier;
		}

		/// <summary>
		/// LoadingUtils.SendExit reads the game model from this provider to find its exit link, so
		/// the provider must already hold a model when that call is made.
		/// </summary>
		public IGameModelProvider GetGameModelProvider()
		{
			if (_gameModelProvider == null) _gameModelProvider = _convergence.Ask<IGameModelProvider>();

			return _gameModelProvider;
		}

		public ICharacterInfoLauncher GetCharacterInfoLauncher()
		{
			if (_characterInfoLauncher == null) _characterInfoLauncher = _convergence.Ask<ICharacterInfoLauncher>();

			return _characterInfoLauncher;
		}

		public ICurrentPlayerModelUpdater GetCurrentPlayerModelUpdater()
		{
			if (_currentPlayerModelUpdater == null) _currentPlayerModelUpdater = _convergence.Ask<ICurrentPlayerModelUpdater>();

			return _currentPlayerModelUpdater;
		}

		public IGameStateChangeChecker GetGameStateChangeChecker()
		{
			if (_gameStateChangeChecker == null) _gameStateChangeChecker = _convergence.Ask<IGameStateChangeChecker>();

			return _gameStateChangeChecker;
		}

		public IMouseCursorController GetMouseCursorController()
		{
			if (_mouseCursorController == null) _mouseCursorController = _convergence.Ask<IMouseCursorController>();

			return _mouseCursorController;
		}

		/// <summary>
		/// Works like the other getters: asks the convergence once and keeps the first non-null
		/// answer in its field.
		/// </summary>
		public ZenbeRix.Common.Scripts.HTMLGameObjectBuilder.IHTMLGameObjectBuilder GetHTMLGameObjectBuilder()
		{
			if (htmlGameObjectBuilder == null) htmlGameObjectBuilder = _convergence.Ask<ZenbeRix.Common.Scripts.HTMLGameObjectBuilder.IHTMLGameObjectBuilder>();

			return htmlGameObjectBuilder;
		}

		public IPurchaseController GetPurchaseController()
		{
			if (_purchaseController == null) _purchaseController = _convergence.Ask<IPurchaseController>();

			return _purchaseController;
		}

		public IItemsInfoProvider GetItemsInfoProvider()
		{
			if (_itemsInfoProvider == null) _itemsInfoProvider = _convergence.Ask<IItemsInfoProvider>();

			return _itemsInfoProvider;
		}

		public IYesNoWindow GetYesNoWindow()
		{
			if (_yesNoWindow == null) _yesNoWindow = _convergence.Ask<IYesNoWindow>();

			return _yesNoWindow;
		}

		public IPurchaseUIMediator GetPurchaseUIMediator()
		{
			if (_purchaseUIMediator == null) _purchaseUIMediator = _convergence.Ask<IPurchaseUIMediator>();

			return _purchaseUIMediator;
		}

		public ITweener GetTweener()
		{
			if (_tweener == null) _tweener = _convergence.Ask<ITweener>();

			return _tweener;
		}

		public INotificationsSettingsModelProvider GetNotificationsSettingsModelProvider()
		{
			if (_notificationsSettingsModelProvider == null) _notificationsSettingsModelProvider = _convergence.Ask<INotificationsSettingsModelProvider>();

			return _notificationsSettingsModelProvider;
		}

		public ZenbeRix.TempEffects.Scripts.ITempEffectItemInfoManager GetTempEffectItemInfoManager()
		{
			if (_tempEffectItemInfoManager == null) _tempEffectItemInfoManager = _convergence.Ask<ZenbeRix.TempEffects.Scripts.ITempEffectItemInfoManager>();

			return _tempEffectItemInfoManager;
		}

		public IAbilobuffInfo GetAbilobuffInfo()
		{
			if (_abilobuffInfo == null) _abilobuffInfo = _convergence.Ask<IAbilobuffInfo>();

			return _abilobuffInfo;
		}

		public IExternalImageDisplay GetExternalImageDisplay()
		{
			if (_externalImageDisplay == null) _externalImageDisplay = _convergence.Ask<IExternalImageDisplay>();

			return _externalImageDisplay;
		}

		/// <summary>
		/// Cached apart from the raw provider behind GetLocalization; each getter asks the
		/// convergence for its own interface type.
		/// </summary>
		public ILocalizationService GetLocalizationService()
		{
			if (_localizationService == null) _localizationService = _convergence.Ask<ILocalizationService>();

			return _localizationService;
		}

		public IItemCustomActions GetItemCustomActions()
		{
			if (_itemCustomActions == null) _itemCustomActions = _convergence.Ask<IItemCustomActions>();

			return _itemCustomActions;
		}

		public IBugReporter GetBugReporter()
		{
			if (_bugReporter == null) _bugReporter = _convergence.Ask<IBugReporter>();

			return _bugReporter;
		}

		/// <summary>
		/// Not cached, because the set of responders can change. Every call asks the convergence
		/// again.
		/// </summary>
		public List<IStopPlayerMovementInstructionResponder> GetStopPlayerMovementInstructionResponder()
		{
			// The list comes straight from AskAll and is not stored, so any later registration or
			// unregistration shows up on the next call.
			return _convergence.AskAll<IStopPlayerMovementInstructionResponder>();
		}

		public ISimpleHintManager GetSimpleHintManager()
		{
			if (_simpleHintManager == null) _simpleHintManager = _convergence.Ask<ISimpleHintManager>();

			return _simpleHintManager;
		}

		/// <summary>
		/// IClans here is the alias declared among the usings, so the convergence is asked for the
		/// UI clans abstraction. Like the other getters, a null answer is not cached.
		/// </summary>
		public IClans GetClans()
		{
			if (_clans == null) _clans = _convergence.Ask<IClans>();

			return _clans;
		}
	}
}
