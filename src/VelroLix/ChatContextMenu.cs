/*
 * Builds and shows a popup menu of actions for a chat user, then publishes the action the user
 * picks. ShowStandard collects a fixed list of localized entries and the server-supplied actions
 * from _chatActsValue, then hands them to Show. Show clamps the position, takes item objects from
 * the pool, wires each item's click to publish a ContextMenuAction and close the menu, and starts
 * a click-outside watcher. Hide is the only teardown: it disposes the watcher, returns the items
 * to the pool and publishes the closed state. _clickOutsideCT also serves as the open flag that
 * Show and Hide both check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common;
using UnityEngine.UI;
using TMPro;
using VelroLix.Chat;

namespace VelroLix
{
    
    public class ChatContextMenu : MonoBehaviour
    {
        private List<GameObject> _items = new List<GameObject>();
        /// <summary>
        /// Height of one item in the stack. Item i sits at y = -14*i, and the whole menu is 14 per
        /// item tall.
        /// </summary>
        private const float _buttonHeight = 14;

        [SerializeField] private RectTransform       _viewRectTransform;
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

        /// <summary>
        /// Set to true at the end of Show and to false in Hide, so other components can track
        /// whether the menu is open.
        /// </summary>
        [SerializeField] private BoolValue _isOpenedValue;
        
        private IRawLocalizationDataProvider _localizationDataProvider;
        
        public void Show(Vector2 position, User targetUser, params ChatContextMenuItemInfo[] menuItems)
        {
            // A non-null watcher means the menu is already open. Closing it first returns the old
            // items to the pool before the new ones are added.
            if (_clickOutsideCT != null)
            {
                Hide();
            }
            
            _localizationDataProvider = _convergence.Value.Ask<IRawLocalizationDataProvider>();
            
            // If the hero's id is not in the common user list, nothing is shown; any menu that was
            // open has already been closed above.
            var myUsers = _commonUsers.Value.Where(u => u.Id == _heroId.Value);
            if (!myUsers.Any())
                return;
            var me = myUsers.First();
            
            // Example: 5 items give a height of 70.
            float height = (_buttonHeight - 0) * menuItems.Length;
            var width = _menuItemPrefab.GetComponent<RectTransform>().rect.width;
            var parentRectTransform = transform.parent.GetComponent<RectTransform>();
            var parentsize = parentRectTransform.rect.size;
            var parentWidth = parentsize.x;
            
            // Keeps the menu inside the parent. With height 70, a click at y=30 is raised to y=70;
            // with parent width 400 and item width 120, a click at x=350 (only 50 left) moves to
            // x=280.
            if(position.y < height)
                position = new Vector2(position.x, height);
            if(parentWidth - position.x < width)
                position = new Vector2(parentWidth - width, position.y);

            // Turns a point measured from the parent's lower-left corner into an offset from its
            // centre; with a parent of 800x600, (280,70) becomes (-120,-230).
            _viewRectTransform.anchoredPosition = position - parentRectTransform.rect.size * 0.5f;
            
            for(int i = 0; i < menuItems.Length; i++)
            {
                var info = menuItems[i];
                var go = _pool.GetNewInstanceOf(_menuItemPrefab);
                go.SetActive(true);
                go.PutUnder(_itemsParent);
                var rt = go.GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2(0, -_buttonHeight * i);
                var ctrlr = go.GetComponent<ChatContextMenuItem>();
                // The callback captures this iteration's info and targetUser, so each item
                // publishes its own action and then closes the menu.
                ctrlr.Initialize(info.Title, () => 
                {
                    var data = new ContextMenuAction(info.Action, targetUser, 
                        info.Id, info.ObjId, info.ObjType, info.Chat);
                    Debug.Log($"ChatContextMenu emitting {data}");
                    _actionsEmitter.Publish(data);
                    Hide();
                });
                _items.Add(go);
            }
            
            // Every left-button release closes the menu after a two-frame delay. Hide disposes
            // this subscription, so it closes the menu at most once per opening.
            _clickOutsideCT = Observable.EveryUpdate()
                .Where(_ => Input.GetMouseButtonUp(0))
                .DelayFrame(2)
                .Subscribe(_ => 
                {
                    Hide();
                });
            
            _isOpenedValue.Publish(true);
        }
        
        public void Hide()
        {
            // Does nothing unless a menu is open, so repeated calls have no effect.
            if (_clickOutsideCT != null)
            {
                _clickOutsideCT?.Dispose();
                _clickOutsideCT = null;

                // Each item loses its callback and text before going back to the pool, so a reused
                // instance carries nothing from this opening.
                for (var i = 0; i < _items.Count; i++)
                {
                    var go = _items[i];
                    var ctrlr = go.GetComponent<ChatContextMenuItem>();
                    ctrlr.Deinitialize();
                    go.SetActive(false);
                    _pool.ReturnInstanceToPool(_menuItemPrefab, go);
                }

                _items.Clear();
                _isOpenedValue.Publish(false);
                // ShowStandard reads this to ignore opens that come too soon after a hide.
                lastHideTime = DateTime.Now;
            }
        }
        
        internal void ShowStandard(Vector3 mousePosition, User user)
        {
            // Calls within 50 ms of the last Hide are dropped. lastHideTime starts at DateTime's
            // default value, so the first call always passes.
            if ((DateTime.Now - lastHideTime).TotalMilliseconds < 50)
            {
                return;    
            }

            // Without server action data, no menu is built at all.
            if (_chatActsValue.Value == null) return;

            _localizationDataProvider = _convergence.Value.Ask<IRawLocalizationDataProvider>();

            // Fixed entries come first, all with id 0: info, copy nick, message and private
            // message. For another user, mail, a friend entry and an ignore entry follow. The
            // stamp entry comes last.
            var items = new List<ChatContextMenuItemInfo>();
            items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_info"),
                ContextMenuActionType.info));
            items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_copy_nick"),
                ContextMenuActionType.CopyToClipboard));
            items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_message"),
                ContextMenuActionType.sendMessage));
            items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_privat"),
                ContextMenuActionType.sendPrivateMessage));
                // These entries are left out when the target is the hero, so a menu on one's own
                // name has five fixed entries.
                if (_heroId.Value != user.Id) {
                    items.Add(new ChatContextMenuItemInfo(0, _localizationDataProvider.GetLocalizedString("Chat.menu_mail"),
                        ContextMenuActionType.sendMail));
                    
                    // Friend entry: a friend gets remove, a non-friend who is not blocked gets
                    // add, and a blocked non-friend gets neither. Ignore entry: a blocked user
                    // gets remove, everyone else gets add.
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
            
            // Server actions follow the fixed entries, in the order they are given.
            for (var i = 0; i < _chatActsValue.Value.Action.Count; i++)
            {
                var action = ContextMenuActionType.NONE;
                // A null or empty code leaves NONE. Any other code must exactly name a
                // ContextMenuActionType member, since Enum.Parse throws otherwise and no menu is
                // shown.
                if (!string.IsNullOrEmpty(_chatActsValue.Value.Action[i].Code))
                    action = (ContextMenuActionType) System.Enum.Parse(typeof(ContextMenuActionType),
                        _chatActsValue.Value.Action[i].Code);
                
                // On the hero's own entry, actions coded clninv, clndism, tradeinv, incr_inv,
                // relationshipinv or complain are skipped; all other codes are kept.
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
            
            Show(mousePosition, user, items.ToArray());
        }
        
        /// <summary>
        /// Time of the last Hide that actually closed an open menu.
        /// </summary>
        private DateTime lastHideTime;
        
        /// <summary>
        /// Click-outside subscription; it is non-null exactly while the menu is open.
        /// </summary>
        private IDisposable _clickOutsideCT;
    }
}
