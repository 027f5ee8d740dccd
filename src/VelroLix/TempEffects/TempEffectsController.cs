/*
 * Sizes and shows the temporary-effects overlay and refreshes its items from the server. Start
 * fits the view into its parent and hides it off-screen while the location preloader is up outside
 * battle. HandleAllReady triggers a load on authentication, on a specific JS custom action, after
 * a battle ends and when the personal-info UI closes. Each load fetches the item XML, turns every
 * root child into an item model and hands one shared list to both the top and bottom compounds.
 */
using System;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.ItemWorks;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Data.Item;
using SolroNex.Extensions;
using VelroLix.Chat.Interfaces;
using VelroLix.Markup;
using UniRx;
using UnityEngine;

namespace VelroLix.TempEffects
{    
    public class TempEffectsController :
        ConvergedMonoBehaviour,
        IAllReadyHandler
    {
        [SerializeField]
        private TempEffectsTopCompound _tempEffectsTopCompound;
        [SerializeField]
        private TempEffectsBottomCompound _tempEffectsBottomCompound;
        [SerializeField]
        private JsActionReactiveValueSubscriberInterfaceInterfaceContainer _jsActionReactiveStatelessValue;
        [SerializeField]
        private BoolReactiveStatefulValue _locationPreloaderIsShowing;
        [SerializeField]
        private RectTransform _view;
        [SerializeField]
        private GameStateReactiveStatefulValue _gameStates;
        
        /// <summary>
        /// Stays non-null after the first HandleAllReady, so repeated calls do not stack JS-action
        /// subscriptions.
        /// </summary>
        private IDisposable _jsActionsCt;

        private TempEffectsModelLoaderController _loader;
        private XmlSerializer _itemsSerializer;
        private IItemModelsFactory _itemModelsFactory;

        private void Start()
        {
            _itemsSerializer = new(typeof(FullItemData));
            _itemModelsFactory = Convergence.Ask<IItemModelsFactory>();
            
            var rect = GetComponent<RectTransform>();
            var parentHeight = transform.parent.gameObject.GetComponent<RectTransform>().rect.height;
            // offsetMax.y is scaled first, and the height then subtracts twice that gap. For
            // example, offset −40 at scale 0.5 becomes −20, and with a parent of 600 the height is
            // (600 − 40) / 0.5 = 1120 local units, 560 on screen.
            rect.offsetMax = new Vector2(rect.offsetMax.x, rect.offsetMax.y * rect.localScale.y);
            rect.SetSizeWithCurrentAnchors(
                RectTransform.Axis.Vertical,
                (parentHeight - Math.Abs(rect.offsetMax.y) * 2) / rect.localScale.y);
            // CombineLatest emits only after both values exist. The −10000 horizontal offsets push
            // the view off-screen instead of deactivating it.
            _locationPreloaderIsShowing.ReactiveValue
                .CombineLatest(_gameStates.ReactiveValue,
                    (preloaderShowing, gameState) =>
                        preloaderShowing &&
                        gameState != GameStates.Battle &&
                        gameState != GameStates.BattleConnecting)
                .Subscribe(value =>
                {
                    _view.offsetMin = new Vector2(value ? -10000 : 0, _view.offsetMin.y);
                    _view.offsetMax = new Vector2(value ? -10000 : 0, _view.offsetMax.y);
                });
        }

        public void HandleAllReady()
        {
            Run();
            var authenticationWatdog = Convergence.Ask<IAuthenticationNotifier>();
            // start is run now and again on every later authentication, and each run builds a new
            // loader and reloads.
            authenticationWatdog.OnAuthenticated += start;
            start();
            if (_jsActionsCt == null)
                _jsActionsCt = _jsActionReactiveStatelessValue.Interface.ReactiveValue.Where(jsAction =>
                {
                    // Only an action with exactly the two parameters "custom_action" and
                    // "reloadTemporaryEffects" triggers a reload.
                    return jsAction.Parameters.Count == 2 && jsAction.Parameters[0] == "custom_action" &&
                           jsAction.Parameters[1] == "reloadTemporaryEffects";
                }).Subscribe(_ =>
                {
                    load();
                });

            var battleOverNotifier = Convergence.Ask<IBattleOverNotifier>();
            battleOverNotifier.OnBattleOver += _ =>
            {
                load();
            };
            
            var uiManager = Convergence.Ask<IUiManager>();
            uiManager.OnUiClose += ui =>
            {
                switch (ui)
                {
                    case Uis.PersonalInfo:
                        load();
                        break;
                }
            };
        }

        private void start()
        {
            _loader = new TempEffectsModelLoaderController(Convergence, gameObject);
            load();
        }

        private void load()
        {
            IMainHostNameProvider urlProvider = Convergence.Ask<IMainHostNameProvider>();
            XmlDataProvider soapRegistrator = Convergence.Ask<XmlDataProvider>();
            var fetchingUrl = urlProvider.GetMainHostUrl() + "srv/user/bpxml?mode=timeitems";
            
            soapRegistrator.FetchAsync(fetchingUrl, (XDocument xml) =>
            {
                // A response that arrives after destruction, or while the object is inactive, is
                // dropped. The error path below checks only activeSelf.
                if (this == null || gameObject == null || !gameObject.activeSelf) return;
                List<IItemModel> items = new List<IItemModel>();
                foreach (XElement element in xml.Root.Elements())
                {
                    // Each child of the root is deserialized independently into FullItemData and
                    // then populated into a fresh model from the factory.
                    var item = (FullItemData)_itemsSerializer.Deserialize(element.CreateReader());
                    var model = _itemModelsFactory.ProduceEmptyModel();
                    model.PopulateFromFullData(item);
                    items.Add(model);
                }
                _tempEffectsTopCompound.SetModel(items);
                _tempEffectsBottomCompound.SetModel(items);
            }, errorMessage =>
            {
                if (!gameObject.activeSelf) return;

                IMessageDisplay messageDisplay = Convergence.Ask<IMessageDisplay>();
                messageDisplay.ShowMessage(errorMessage);
            });
        }
    }
}
