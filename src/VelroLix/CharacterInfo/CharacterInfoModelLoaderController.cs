/*
 * Loads a character profile in two chained event-driven steps. LoadModel stores the callback and
 * asks the character-info provider to refresh the viewed player's model. Once that model raises
 * OnPopulated, the current player's model is refreshed. Once that raises OnAllChanged, the viewed
 * player's raw XML is deserialized and combined with the current player's id, clan, currencies and
 * the opening mode into a CharacterInfoModel for the callback. Each handler unsubscribes itself,
 * and OnUiClose detaches both handlers and drops the callback.
 */
using System;
using Prividex.Code.Common.EnumsAndConstants.CharacterInfo;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using UnityEngine;
using com.rensavik.Unity.Convergence.Abstractions;

namespace VelroLix.CharacterInfo
{
    internal class CharacterInfoModelLoaderController
    {
        private readonly GameObject _gameObject;
        private readonly IConvergence _convergence;

        private Action<CharacterInfoModel> _callback;
        private IPlayerModel _model;
        private IPlayerModel _heroModel;

        public CharacterInfoModelLoaderController(IConvergence convergence, GameObject gameObject)
        {
            _gameObject = gameObject;
            _convergence = convergence;
        }

        public void LoadModel(Action<CharacterInfoModel> callback)
        {
            _callback = callback;

            var modelProvider = _convergence.Ask<ICharacterInfoProvider>();
            // Without a provider nothing is subscribed, and the callback is never invoked.
            if (modelProvider != null)
            {
                _model = modelProvider.UpdatePlayerModel();
                _model.OnPopulated += onPopulated;
            }
        }

        private void onPopulated()
        {
            _model.OnPopulated -= onPopulated;

            // If the owning object has been destroyed or the raw data is missing, the chain stops
            // here and the callback is not invoked.
            if (_gameObject != null && _convergence.Ask<ICharacterInfoProvider>() != null &&
                _convergence.Ask<ICharacterInfoProvider>().GetPlayerModel().RawData != null)
            {
                _heroModel = _convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel();
                // Subscribing before requesting the update means an update that completes during
                // the call is still observed.
                _heroModel.OnAllChanged += onAllChanged;
                _convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
            }
        }

        private void onAllChanged()
        {
            _heroModel.OnAllChanged -= onAllChanged;

            var userInfo = _convergence.Ask<ICharacterInfoProvider>().GetPlayerModel().RawData
                .Deserialize<XmlModels.CharacterInfo.UserInfo.Root>();
            var instanceInvokerProvider = _convergence.Ask<ICharacterInfoInstanceInvokerProvider>();
            var model = new CharacterInfoModel(userInfo, _heroModel.PlayerId, _heroModel.ClanId,
                instanceInvokerProvider.Invoker == CharacterInfoInvoker.Top, _heroModel.PremiumMoney,
                _heroModel.ArticuleMoney);
            _callback?.Invoke(model);
        }

        internal void OnUiClose()
        {
            if (_model != null) _model.OnPopulated -= onPopulated;
            if (_heroModel != null) _heroModel.OnAllChanged -= onAllChanged;

            _model = null;
            _heroModel = null;
            _callback = null;
        }
    }
}
