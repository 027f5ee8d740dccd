/*
 * Drives a drop alert window: callers fill it with a title, pooled item and money views and
 * instantiated custom objects, and set accept and cancel handlers that run when the window closes.
 * Awake hides every section and button group, and each setter reveals only what it fills. Button
 * clicks set a flag before closing the UI instance, so HandleUiClose can tell a button close from
 * any other close and fire the cancel handler only in the second case. Pooled views are handed
 * back in OnDestroy.
 */
using System;
using System.Collections.Generic;
using ZenbeRix.Common.Universal;
using ZenbeRix.MoneyItem.Scripts;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;
using ZenbeRix.Common.Scripts;
using static ZenbeRix.Common.Universal.Shortcuts;

namespace ZenbeRix.DropAlert.Scripts
{
    public class DropAlertWindowController : MonoBehaviour, IDropAlertWindow, IUiCloseHandler
    {
        [SerializeField]
        private DropAlertWindowBindings _bindings;
        /// <summary>
        /// Views taken from pools, kept so that OnDestroy can hand them back.
        /// </summary>
        private List<IItem> _itemsList = new List<IItem>();
        private List<MoneyItemCompound> _moneyList = new List<MoneyItemCompound>();
        private List<GameObject> _customList = new List<GameObject>();
        private Action _acceptHandler;
        private Action _cancelHandler;
        /// <summary>
        /// Set only by the button handlers, so that HandleUiClose knows a handler has already run.
        /// </summary>
        private bool _isClosingByButton;

        private void Awake()
        {
            _bindings.ItemGroup.SetActive(false);
            _bindings.MoneyGroup.SetActive(false);
            _bindings.CustomGroup.SetActive(false);
            _bindings.YesButton.onClick.AddListener(OnYesButtonClicked);
            _bindings.NoButton.onClick.AddListener(OnNoButtonClicked);
            _bindings.CommitBtnGroup.SetActive(false);
            _bindings.CanselBtnGroup.SetActive(false);
            _bindings.DecorGroup.SetActive(false);
            _bindings.DecorWinnerArt.SetActive(false);
        }

        /// <summary>
        /// Returns every pooled item and money view taken by SetItems and SetMoney, then clears
        /// both lists.
        /// </summary>
        private void OnDestroy()
        {
            _itemsList.ForEach(i => ItemsFactory.ReturnItemToPool(i));
            _itemsList.Clear();
            _moneyList.ForEach(m => Pool.CollectUnityObjectToPool(m));
            _moneyList.Clear();
        }

        public void SetTitles(string mainTitle, string winnerTitle = null)
        {
            _bindings.Title.text = mainTitle;
            // The decor section appears only for a non-empty winner title. A null or empty title
            // leaves the section in whatever state earlier calls set.
            if (!string.IsNullOrEmpty(winnerTitle))
            {
                _bindings.DecorTitle.text = winnerTitle;
                _bindings.DecorGroup.SetActive(true);
                _bindings.DecorWinnerArt.SetActive(true);
            }
        }

        public void SetAcceptButton(Action acceptHandler, string label)
        {
            _acceptHandler = acceptHandler;
            _bindings.YesButtonLabel.text = label;
            
            _bindings.CommitBtnGroup.SetActive(true);
        }

        public void SetCancelButton(Action cancelHandler, string label)
        {
            _cancelHandler = cancelHandler;
            _bindings.NoButtonLabel.text = label;
            _bindings.CanselBtnGroup.SetActive(true);
        }

        /// <summary>
        /// Shares _cancelHandler with SetCancelButton, so whichever of the two runs last decides
        /// what the No button and a non-button close invoke. This method does not show the cancel
        /// button group.
        /// </summary>
        public void SetCloseAction(Action closeHandler)
        {
            _cancelHandler = closeHandler;
        }

        public void SetItems(List<IItemModel> items)
        {
            if (items == null) 
                return;

            items.ForEach(
                model => _itemsList.Add(
                        ItemsFactory.ProduceRegularItemFromPool(
                            model,
                            _bindings.ItemContent.transform
                        )
                )
            );

            // Visibility follows only this call's list. For example, after a call adds 3 items, a
            // second call with an empty list hides the group while those 3 views stay in the
            // content.
            _bindings.ItemGroup.SetActive(items.Count > 0);
        }
        
        public void SetMoney(List<(MoneyType type, string value)> money)
        {
            if (money == null) 
                return;
            
            // Registration happens once per prefab, on first use, before any view is taken from
            // the pool.
            if (!Pool.IsPrefabRegistered(_bindings.MoneyItem))
            {
                Pool.RegisterPrefab(_bindings.MoneyItem);
            }

            foreach (var (type, value) in money)
            {
                var itemView = Pool.TakeFromPool(_bindings.MoneyItem, _bindings.MoneyContent.transform);
                itemView.Set(type, value);
                
                _moneyList.Add(itemView);
            }

            _bindings.MoneyGroup.SetActive(money.Count > 0);
        }
        
        public void SetCustom(List<GameObject> customDrop)
        {
            if (customDrop == null) 
                return;
            
            customDrop.ForEach(custom => _customList.Add(Instantiate(custom, _bindings.CustomContent.transform)));
            
            _bindings.CustomGroup.SetActive(customDrop.Count > 0);
        }

        /// <summary>
        /// Covers the common case. No cancel button is set up, so its group stays hidden from
        /// Awake.
        /// </summary>
        public void Show(string title, List<IItemModel> items, List<(MoneyType type, string value)> money, Action acceptHandler, string acceptLabel)
        {
            SetTitles(title);
            SetItems(items);
            SetMoney(money);
            SetAcceptButton(acceptHandler, acceptLabel);
        }

        private void OnYesButtonClicked()
        {
            _isClosingByButton = true;
            _acceptHandler?.Invoke();
            UIManager.CloseUiInstance(gameObject);
        }

        private void OnNoButtonClicked()
        {
            _isClosingByButton = true;
            _cancelHandler?.Invoke();
            UIManager.CloseUiInstance(gameObject);
        }

        public void HandleUiClose()
        {
            if (_isClosingByButton == false)
            { 
                _cancelHandler?.Invoke();
            }
        }
    }   
}
