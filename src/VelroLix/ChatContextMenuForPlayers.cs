/*
 * Shows the chat user action list in place of the player list, rather than as a popup, and uses
 * the same entry rules as the desktop menu. Show builds the localized fixed entries and the server
 * actions. ShowForPlayers then fills pooled items, hides the player list and bottom content, makes
 * the back button close this view and puts the target's nick in the title. Hide undoes each of
 * those steps and restores the saved title. isOpenedForPlayers links the two, so Hide only acts
 * after ShowForPlayers has opened the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using VelroLix.Chat;

namespace VelroLix
{
    public class ChatContextMenuForPlayers : MonoBehaviour
    {
        private List<GameObject> _items = new List<GameObject>();

        [SerializeField] private GameObject           _menuItemPrefab;
        [SerializeField] private GameObjectPool       _pool;
        [SerializeField] private RectTransform        _itemsParent;
        [SerializeField] private ChatContextMenuActionReactiveStatelessValue _actionsEmitter;
        [SerializeField] private ConvergenceConnectorValue    _convergence;
        [SerializeField] private ChatActsReactiveStatefuleValue _chatActsValue;
        [SerializeField] private IntValue _heroId;
        [SerializeField] private ChatUserListReactiveCollectionValue _commonUsers;
        [SerializeField] private ChatUserListReactiveCollectionValue _friendsUsers;
        [SerializeField] private ChatUserListReactiveCollectionValue _blockedUsers;
        
        private IRawLocalizationDataProvider _localizationDataProvider;

        /// <summary>
        /// Hidden while this view is open and shown again by Hide.
        /// </summary>
        [SerializeField] private GameObject playersList;
        [SerializeField] private GameObject bottomContent;
        [SerializeField] private Button backButton;

        /// <summary>
        /// The two back button images swap while the view is open: the default one is hidden and
        /// the other shown, and Hide reverses that.
        /// </summary>
        [SerializeField] private Image defaultBackButtonImg;
        [SerializeField] private Image backBackButtonImg;

        [SerializeField] private TextMeshProUGUI titleLabel;

        /// <summary>
        /// Set by ShowForPlayers and cleared by Hide; Hide does nothing while this is false.
        /// </summary>
        private bool isOpenedForPlayers = false;
        /// <summary>
        /// Title text from before opening, which Hide puts back.
        /// </summary>
        private string oldTitleText;

        internal void Show(User user)
        {
            // Without server action data, nothing is shown.
            if (_chatActsValue.Value == null) return;


            _localizationDataProvider = _convergence.Value.Ask<IRawLocalizationDataProvider>();

            // Entries come in the same order as the desktop menu: info, copy nick, message,
            // private, then for another user mail, a friend entry and an ignore entry, then stamp,
            // then server actions.
            var items = new List<ChatContextMenuItemInfo>();
            items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_info"),
                ContextMenuActionType.info));
            items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_copy_nick"),
                ContextMenuActionType.CopyToClipboard));
            items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_message"),
                ContextMenuActionType.sendMessage));
            items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_privat"),
                ContextMenuActionType.sendPrivateMessage));
                // Skipped when the target is the hero, which leaves five fixed entries.
                if (_heroId.Value != user.Id) {
                    items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_mail"),
                        ContextMenuActionType.sendMail));
                    
                    // A friend gets remove-friend, and a non-friend gets add-friend only when not
                    // blocked. Blocked users get remove-ignore; all others get add-ignore.
                    var isBlocked = _blockedUsers.Value.Where(u => u.Id == user.Id).Any();
                    if (_friendsUsers.Value.Where(u => u.Id == user.Id).Any())
                    {
                        items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_delete_friend"),
                            ContextMenuActionType.removeFromFriends));
                    }
                    else if (!isBlocked)
                    {
                        items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_add_friend"),
                            ContextMenuActionType.addToFriends));
                    }

                    if (isBlocked)
                    {
                        items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_delete_ignore"),
                            ContextMenuActionType.removeFromIgnore));
                    }
                    else
                    {
                        items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_add_ignore"),
                            ContextMenuActionType.addToIgnore));
                    }   
                }
                items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_impose_stamp"),
                    ContextMenuActionType.imposeStamp));
            
            for (var i = 0; i < _chatActsValue.Value.Action.Count; i++)
            {
                var action = ContextMenuActionType.NONE;
                // A null or empty code stays NONE. Any other code must be an exact
                // ContextMenuActionType name, or Enum.Parse throws and nothing is shown.
                if (!string.IsNullOrEmpty(_chatActsValue.Value.Action[i].Code))
                    action = (ContextMenuActionType) System.Enum.Parse(typeof(ContextMenuActionType),
                        _chatActsValue.Value.Action[i].Code);
                
                // On the hero's own entry, these action codes are dropped.
                if (_heroId.Value == user.Id && (action == ContextMenuActionType.clninv
                                                 || action == ContextMenuActionType.clndism
                                                 || action == ContextMenuActionType.tradeinv
                                                 || action == ContextMenuActionType.incr_inv
                                                 || action == ContextMenuActionType.relationshipinv
                                                 || action == ContextMenuActionType.complain))
                    continue;
                
                items.Add(
                    new ChatContextMenuItemInfo(
                        _chatActsValue.Value.Action[i].Id.ToInt32(),
                        _chatActsValue.Value.Action[i].Title, 
                        action,
                        _chatActsValue.Value.Action[i].ObjId.ToInt32(),
                        _chatActsValue.Value.Action[i].ObjType.ToInt32(),
                        _chatActsValue.Value.Action[i].Chat.ToInt32()
                        ));
            }
            
            ShowForPlayers(user, items.ToArray());
        }
        
        public void ShowForPlayers(User targetUser, params ChatContextMenuItemInfo[] menuItems)
        {
            _localizationDataProvider = _convergence.Value.Ask<IRawLocalizationDataProvider>();

            // If the hero is not in the common user list, the view is not opened and the player
            // list stays visible.
            var myUsers = _commonUsers.Value.Where(u => u.Id == _heroId.Value);
            if (!myUsers.Any())
                return;
            var me = myUsers.First();

            // No position is set on the items here; they are only parented under _itemsParent in
            // list order.
            for(int i = 0; i < menuItems.Length; i++)
            {
                var info = menuItems[i];
                var go = _pool.GetNewInstanceOf(_menuItemPrefab);
                go.SetActive(true);
                go.PutUnder(_itemsParent);
                var ctrlr = go.GetComponent<ChatContextMenuItem>();
                // Each callback publishes the entry's action for targetUser and then closes the
                // view.
                ctrlr.Initialize(info.Title, () => 
                {
                    var data = new ContextMenuAction(info.Action, targetUser, 
                        info.Id, info.ObjId, info.ObjType, info.Chat);
                    _actionsEmitter.Publish(data);
                    Hide();
                });
                _items.Add(go);
            }

            playersList.SetActive(false);
            bottomContent.SetActive(false);
            gameObject.SetActive(true);
            // Hide is added as a back button listener here and removed again in Hide, so the back
            // button closes this view only while it is open.
            backButton.onClick.AddListener(Hide);
            defaultBackButtonImg.gameObject.SetActive(false);
            backBackButtonImg.gameObject.SetActive(true);

            // The current title is saved before the nick replaces it.
            oldTitleText = titleLabel.text;
            titleLabel.text = targetUser.Nick;
            isOpenedForPlayers = true;
        }
        
        public void Hide()
        {
            // Returns unless the view was opened, so both the back button and the item callbacks
            // can call it.
            if (!isOpenedForPlayers)
                return;

            // Items lose their callback and text before they return to the pool.
            for (var i = 0; i < _items.Count; i++)
            {
                var go = _items[i];
                var ctrlr = go.GetComponent<ChatContextMenuItem>();
                ctrlr.Deinitialize();
                go.SetActive(false);
                _pool.ReturnInstanceToPool(_menuItemPrefab, go);
            }
            
            _items.Clear();
            gameObject.SetActive(false);
            playersList.SetActive(true);
            bottomContent.SetActive(true);
            backButton.onClick.RemoveListener(Hide);
            defaultBackButtonImg.gameObject.SetActive(true);
            backBackButtonImg.gameObject.SetActive(false);
            titleLabel.text = oldTitleText;
            isOpenedForPlayers = false;
        }
    
    }
}
