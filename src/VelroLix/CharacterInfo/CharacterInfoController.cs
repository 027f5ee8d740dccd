/*
 * Loads a character's profile and hands it out. Start builds a CharacterInfoModelLoaderController
 * and begins a load. When the loader's callback fires, the user-info part goes to the main, about,
 * rewards and account-buy controllers, and the full model goes to the view. The specs button is
 * first set from who opened the window, then set again from the model's ReadOnly flag when the
 * callback runs. HandleUiClose detaches the loader so a pending load no longer delivers.
 */
using VelroLix.CharacterInfo.About;
using VelroLix.CharacterInfo.Main;
using VelroLix.Rewards;
using VelroLix.UserInfo.AccountBuy;
using VelroLix.XmlModels.CharacterInfo.UserInfo;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants.CharacterInfo;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using UnityEngine;


namespace VelroLix.CharacterInfo
{
    public class CharacterInfoController : ConvergedMonoBehaviour, IUiCloseHandler, ICharacterInfoController
    {
        public GameObject ShadeObject => shadeObject;
        public GameObject MedalHint => medalHint;
        public GameObject BuyMedalWindow => buyMedalWindow;

        [SerializeField]
        private MainController _mainController;

        [SerializeField]
        private AboutController _aboutController;

        [SerializeField]
        private RewardsController _rewardsController;

        [SerializeField]
        private AccountBuyController _accountBuyController;

        [SerializeField]
        private CharacterInfoView _view;

        [SerializeField]
        private GameObject shadeObject;

        [SerializeField]
        private GameObject medalHint;

        [SerializeField]
        private GameObject buyMedalWindow;

        private CharacterInfoModelLoaderController _modelLoader;


        private void Start()
        {
            // Reload must not run before Start, since it uses this loader.
            _modelLoader = new CharacterInfoModelLoaderController(Convergence, gameObject);
            load();
        }

        internal void Reload() => load();

        private void load()
        {
            // Runs later, once the loader has built the model; all four controllers receive the
            // same UserInfo instance.
            void promiseCallback(CharacterInfoModel model)
            {
                _mainController.SetModel(model.UserInfo);
                _aboutController.SetModel(model.UserInfo);
                _rewardsController.SetModel(model.UserInfo);
                _accountBuyController.SetModel(model.UserInfo);
                _view.SetModel(model);
            }

            _modelLoader.LoadModel(promiseCallback);

            // Hides the specs button when the window was opened from chat; with no provider
            // registered, the button keeps its current state.
            var invokerProvider = Convergence.Ask<ICharacterInfoInstanceInvokerProvider>();
            if (invokerProvider != null)
                _view.SetActiveSpecs(invokerProvider.Invoker != CharacterInfoInvoker.FromChat);
        }

        public void HandleUiClose()
        {
            // Null-conditional because a close can arrive before Start has created the loader.
            _modelLoader?.OnUiClose();
        }
    }
}
