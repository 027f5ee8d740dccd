/*
 * Runs one character-info window for one player. Setup stores the id and invoker, requests the
 * player model through IArbitraryPlayerInfoProvider with HandleItems as the item callback, shows
 * the left group and picks the right panel's starting state. Items arrive asynchronously:
 * GetItemModelsAsync answers at once from the cached list, or parks one handler until HandleItems
 * delivers. The isDestroyed flag makes both item paths do nothing after OnDestroy, so callbacks
 * that arrive late never touch a destroyed window.
 */
using UnityEngine;
using Prividex.Code.Common.Abstractions.UI.Paperdoll;
using System.Collections.Generic;
using System;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using UnityEngine.UI;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants.CharacterInfo;

namespace Prividex.Code.Modules.UI.CharacterInfo
{
    internal class CharacterInfoInstanceCompound
        : ConvergedMonoBehaviour, IPaperdollItemModelsProvider, ICharacterInfoProvider, IUncertainPlayerModelProvider, ICharacterInfoInstanceInvokerProvider, IUiCloseHandler
    {
        [SerializeField]
        private GameObject leftGroup;

        [SerializeField]
        private GameObject rightGroup;

        [SerializeField]
        private GameObject leftCloseButton;

        [SerializeField]
        private Button activateRightButton;

        [SerializeField]
        private Button deactivateRightButton;

        /// <summary>
        /// Set only in OnDestroy and checked by both item paths.
        /// </summary>
        private bool isDestroyed;

        public CharacterInfoInvoker Invoker { get; private set; }

        private IPlayerModel playerModel;
        /// <summary>
        /// Null means the items for the current playerId have not arrived yet.
        /// </summary>
        private List<IItemModel> characterItems;
        /// <summary>
        /// Holds a single handler. A second GetItemModelsAsync call before the items arrive
        /// replaces the first handler, which is then never called.
        /// </summary>
        private Action<List<IItemModel>> pendingItemsHandler;
        private long playerId;

        protected override void Awake()
        {
            base.Awake();

            // The left group stays hidden from creation until Setup has a player id to show.
            leftGroup.SetActive(false);
        }

        internal void Setup(long playerId, CharacterInfoInvoker invoker)
        {
            this.playerId = playerId;
            Invoker = invoker;
            UpdatePlayerModel();

            leftGroup.SetActive(true);

            // PlayerInfoButton opens with the right panel expanded and Chat opens it collapsed.
            // Any other enum value throws before the toggle listeners below are added.
            switch (invoker)
            {
                case CharacterInfoInvoker.PlayerInfoButton:
                    ActivateRight();
                    break;
                case CharacterInfoInvoker.Chat:
                    DeactivateRight();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("invoker", invoker, null);
            }

            activateRightButton.onClick.AddListener(ActivateRight);
            deactivateRightButton.onClick.AddListener(DeactivateRight);
        }

        public IPlayerModel UpdatePlayerModel()
        {
            // Clearing the cache first makes GetItemModelsAsync wait for the fresh list instead of
            // returning items from an earlier request.
            characterItems = null;
            // The assignment caches the model for GetPlayerModel and also returns it to the
            // caller.
            return playerModel = Convergence
                .Ask<IArbitraryPlayerInfoProvider>()
                .GetArbitraryPlayerInfo(playerId, HandleItems);
        }

        public IPlayerModel GetPlayerModel()
        {
            return playerModel;
        }

        private void ActivateRight()
        {
            // While the right panel is shown, both its expand button and the left close button are
            // hidden; DeactivateRight reverses all three.
            rightGroup.SetActive(true);
            activateRightButton.gameObject.SetActive(false);
            leftCloseButton.SetActive(false);
        }

        private void DeactivateRight()
        {
            rightGroup.SetActive(false);
            activateRightButton.gameObject.SetActive(true);
            leftCloseButton.SetActive(true);
        }

        private void HandleItems(List<IItemModel> itemModels)
        {
            if (isDestroyed)
            {
                return;
            }

            characterItems = itemModels;
            // The parked handler is invoked once with the new list and then cleared, so a later
            // item delivery does not call it again.
            if (pendingItemsHandler != null)
            {
                pendingItemsHandler(characterItems);
                pendingItemsHandler = null;
            }
        }

        public void GetItemModelsAsync(Action<List<IItemModel>> handler)
        {
            if (isDestroyed)
            {
                return;
            }

            if (characterItems != null)
            {
                // Cached items are handed over synchronously, inside this call.
                handler(characterItems);
                return;
            }

            pendingItemsHandler = handler;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            isDestroyed = true;
        }

        //IUiCloseHandler
        public void HandleUiClose()
        {
            // DestroyImmediate on this destroys only this component; the GameObject and its child
            // groups remain.
            DestroyImmediate(this);
        }
    }
}
