/*
 * Mirrors a reactive collection of chat users as pooled row objects and opens a context menu for a
 * row. Initialize subscribes to add, remove and move events. Each handler keeps _rowsGos in the
 * same order as the collection, so row i sits at y = -RowHeight*i, and the rows parent is sized to
 * RowHeight times the row count. Deinitialize, which also runs on destroy, drops the
 * subscriptions. Only changes reported after subscribing create rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Prividex.Code.Common;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using VelroLix.Chat;

namespace VelroLix
{
    public class ListOfPlayersBase : MonoBehaviour
    {
        public string ListCaption;
        [SerializeField] private ChatUserListReactiveCollectionValue _users;
        [SerializeField] private GameObjectPool _pool;
        [SerializeField] private GameObject _rowPrefab;
        [SerializeField] private RectTransform _rowsParent;
        [SerializeField] private Button _clanButton;
        [SerializeField] private Button _rankButton;
        [SerializeField] private Button _nameButton;
        [SerializeField] private ChatContextMenu _contextMenuDesktop;
        [SerializeField] private ChatContextMenuForPlayers _contextMenuMobile;
        [SerializeField] private WindowsJuggler _windowsJuggler;
        
        /// <summary>
        /// 22 in touch mode and 18 otherwise; for example, row 3 sits at -66 in touch mode.
        /// </summary>
        public float RowHeight => ApplicationConfig.IsTouchMode ? 22f : 18f;
        private List<GameObject> _rowsGos;
        
        public virtual void Initialize()
        {
            _rowsGos = new List<GameObject>();

            // Each subscription is made only if it is missing, so a second Initialize does not
            // subscribe twice.
            if (_addCT == null)
                _addCT = _users.Value.ObserveAdd().Subscribe(onAdd);
            if (_removeCT == null)
                _removeCT = _users.Value.ObserveRemove().Subscribe(onRemove);
            if (_moveCT == null)
                _moveCT = _users.Value.ObserveMove().Subscribe(onMove);
        }

        public void ShowContextMenu(ListOfPlayersRow rowCtrlr)
        {
            // Touch mode opens the in-place player view; otherwise the popup opens at the mouse
            // and its window gets focus.
            if (ApplicationConfig.IsTouchMode)
            {
                _contextMenuMobile.Show(rowCtrlr.User);
            }
            else
            {
                _contextMenuDesktop.ShowStandard(Input.mousePosition, rowCtrlr.User);
                _windowsJuggler.SetFocused(_contextMenuDesktop.GetComponent<IFocusableWindow>());
            }
        }

        private void onAdd(UniRx.CollectionAddEvent<ExtendedUser> obj)
        {
            var i = obj.Index;
            var elem = obj.Value;
            
            var go = _pool.GetNewInstanceOf(_rowPrefab);
            var rt = go.GetComponent<RectTransform>();
            
            // The new row is placed at its index; rows already at or after that index are
            // shifted down one slot once it is inserted.
            rt.SetParent(_rowsParent);
            rt.SetLocalDefaults();
            rt.offsetMax = new Vector2(0, -RowHeight * i);
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, RowHeight);
            
            _rowsGos.Insert(i, go);
            // With RowHeight 18, inserting at index 2 moves the old rows 2 and 3 into slots 3 and
            // 4, at -54 and -72.
            for (int j = i + 1; j < _rowsGos.Count; j++)
                _rowsGos[j].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -RowHeight * j);
            var ctrlr = go.GetComponent<ListOfPlayersRow>();
            ctrlr.Initialize(elem);
            go.SetActive(true);
            
            // Ten rows at 18 give a content height of 180.
            _rowsParent.sizeDelta = new Vector2(_rowsParent.sizeDelta.x, RowHeight * _rowsGos.Count);
        }
        private void onRemove(UniRx.CollectionRemoveEvent<ExtendedUser> obj)
        {
            var go = _rowsGos[obj.Index];
            
            var ctrlr = go.GetComponent<ListOfPlayersRow>();
            ctrlr.Deinitialize();
            // The row is removed by reference, and every row after it then moves up one slot.
            _rowsGos.Remove(go);
            go.SetActive(false);
            _pool.ReturnInstanceToPool(_rowPrefab, go);
            
            for (int i = obj.Index; i < _rowsGos.Count; i++)
                _rowsGos[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -RowHeight * i);
            
            _rowsParent.sizeDelta = new Vector2(_rowsParent.sizeDelta.x, RowHeight * _rowsGos.Count);
        }
        private void onMove(CollectionMoveEvent<ExtendedUser> obj)
        {
            var go = _rowsGos[obj.OldIndex];
            _rowsGos.RemoveAt(obj.OldIndex);
            _rowsGos.Insert(obj.NewIndex, go);
            
            // Only rows from the lower of the two indices onward change slot; moving 5 to 2
            // repositions rows from index 2 to the end. The row count is unchanged, so the content
            // height stays the same.
            var bottom = obj.NewIndex > obj.OldIndex ? obj.OldIndex : obj.NewIndex;
            for (int i = bottom; i < _rowsGos.Count; i++)
                _rowsGos[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -RowHeight * i);
        }

        public virtual void Deinitialize()
        {
            // The null checks let Deinitialize run more than once, including again from OnDestroy.
            _addCT?.Dispose();
            _addCT = null;
            _removeCT?.Dispose();
            _removeCT = null;
            _moveCT?.Dispose();
            _moveCT = null;
        }
        
        private void OnDestroy()
        {
            Deinitialize();
        }

        private IDisposable _addCT, _removeCT, _moveCT;
    }
}
