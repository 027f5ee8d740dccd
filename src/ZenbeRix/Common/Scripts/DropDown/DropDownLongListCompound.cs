/*
 * Shows a long list as data plus a window of about twenty pooled rows. AddItem appends tuples to
 * _originalList and _currentList. Typing rebuilds _currentList as the matching subset, returns
 * every row to the pool and builds rows for its first twenty entries. Scrolling moves the content
 * by hand and, for longer lists, recycles rows so only the visible range exists. The selection is
 * an index into _originalList, so it outlives its row. The pool comes from Convergence; its prefab
 * type is registered by Start, by opening and by row creation, and unregistered on close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Pool.Abstractions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ZenbeRix.Common.Scripts.DropDown
{
public class DropDownLongListCompound : ConvergedMonoBehaviour {

    [SerializeField]
    private TMP_InputField inputField;
    [SerializeField]
    private TextMeshProUGUI label;
    [SerializeField]
    private Button arrow;
    [SerializeField]
    private GameObject itemsGroup;
    [SerializeField]
    private GameObject itemContent;
    [SerializeField]
    private GameObject item;
    [SerializeField]
    private bool isInputMode = false;
    [SerializeField]
    private bool isEmptyByDefault = false;
    [SerializeField]
    private ScrollRect _scrollRect;
    
    /// <summary>
    /// Key under which the row template is registered with the pool.
    /// </summary>
    private String _poolDropDownItemId = "_poolDropDownItemId";
    
    private IPool _pool;
    /// <summary>
    /// Index into _originalList, or -1 when nothing is selected.
    /// </summary>
    private Int32 selectedItemIndex = -1;
    /// <summary>
    /// Live rows in ascending ListIndex order; UpdateItemsInItemsList relies on this order to trim
    /// and extend the list at either end.
    /// </summary>
    private List<DropDownItemCompound> itemGoList = new List<DropDownItemCompound>();
    /// <summary>
    /// Each tuple is (index in _originalList, position in _currentList, label, data).
    /// </summary>
    private List<(Int32, Int32, String, object)> _originalList = new List<(Int32, Int32, String, object)> ();
    /// <summary>
    /// The filtered view; its second field is renumbered on every filter so that it matches the
    /// tuple's position here.
    /// </summary>
    private List<(Int32, Int32, String, object)> _currentList = new List<(Int32, Int32, String, object)> ();
    private float maxDropdownHeight;
    
    private GameObject blockerObject = null;


    /// <summary>
    /// Receives the _originalList index of the chosen entry.
    /// </summary>
    public event ManuallyValueChange OnManuallyValueChange;
    
    public delegate void ManuallyValueChange(Int32 newValue);
    
    public void Start() {
        inputField.gameObject.SetActive(isInputMode);
        label.gameObject.SetActive(!isInputMode);
        
        arrow.onClick.RemoveAllListeners();
        arrow.onClick.AddListener(OnArrowClick);
            
        if (_pool == null) {
            _pool = Convergence.Ask<IPool>();
        }
        if (!_pool.IsPrefabTypeRegistered(_poolDropDownItemId)) {
            _pool.RegisterPrefabType(_poolDropDownItemId, item);
        }

        // OnScrollbarValueChanged moves the content and recycles rows by hand.
        _scrollRect.verticalScrollbar.onValueChanged.AddListener(OnScrollbarValueChanged);

        if (isInputMode) {            
            inputField.onSelect.RemoveAllListeners();
            inputField.onSelect.AddListener(OnInputFieldClick);
            
            inputField.onValueChanged.RemoveAllListeners();
            inputField.onValueChanged.AddListener(OnInputFieldValueChanged);
        } else {
            label.GetComponent<Button>().onClick.RemoveAllListeners();
            label.GetComponent<Button>().onClick.AddListener(OnArrowClick);
        }

        maxDropdownHeight = itemsGroup.GetComponent<RectTransform>().rect.height;
        item.SetActive(false);
    }

    public void AddItem(String label, object data) {
        // Example: with two entries already present, the third is stored as (2, 2, label, data);
        // in _currentList the second field is its position there, which differs once a filter has
        // shortened that list.
        _originalList.Add((_originalList.Count, _originalList.Count, label, data));
        _currentList.Add((_originalList.Count - 1, _currentList.Count, label, data));

        // This only records data and creates no row. In label mode the first entry is selected
        // unless isEmptyByDefault, and its row is marked if one already exists.
        if (!isInputMode && selectedItemIndex == -1 && !isEmptyByDefault) {
            selectedItemIndex = 0;
            DropDownItemCompound found = itemGoList.Find (ds => ds.Index == selectedItemIndex);
            if (found != null) {               
                found.SetSelected(true);
            }
            this.label.text = _originalList[selectedItemIndex].Item3;
        }
    }

    public void ClearItems() {
        DropDownItemCompound found = itemGoList.Find (item => item.Index == selectedItemIndex);
        if (found != null) {
            found.SetSelected(false);
        }

        selectedItemIndex = -1;
        
        if (isEmptyByDefault) 
            label.text = "";
        
        // Rows taken from the pool are returned to it.
        itemGoList.ForEach (row => _pool.CollectGameObjectToPool(row.gameObject));
        itemGoList.Clear ();
        // Both lists are emptied, so the next AddItem starts again at index 0.
        _currentList.Clear();
        _originalList.Clear();
    }

    public void SetInteractable(Boolean value) {
        inputField.interactable = value;
        arrow.interactable = value;
        label.GetComponent<Button>().interactable = value;
    }

    public void SetPlaceholder(String value) {
        inputField.placeholder.GetComponent<TextMeshProUGUI>().text = value;
    }
        
    private void OnArrowClick() {
        if (!itemsGroup.activeSelf) 
            OnDropdownOpened ();
        else 
            OnDropdownClose ();
    }
    
    private void OnInputFieldClick(String value) {
        if (!itemsGroup.activeSelf) {
            // Opening via the field clears its text, which triggers the filter and rebuilds rows
            // from the full list. The filter drops the selection, so it is kept aside and put back;
            // closing without a choice shows its label again.
            Int32 selected = selectedItemIndex;
            inputField.text = string.Empty;
            selectedItemIndex = selected;
            OnDropdownOpened ();
        }
    }

    /// <summary>
    /// Filters and repopulate items by given String parameter.
    /// </summary>
    /// <param name="value">String value to check with. Only items containing given value will remain.</param>
    private void OnInputFieldValueChanged(String value) {
        _currentList.Clear();
        // FindAll returns a new list; matching tuples keep their original index in the first
        // field.
        _currentList = _originalList.FindAll(pair => value == string.Empty || pair.Item3.ToLower().IndexOf(value.ToLower()) >= 0);

        DropDownItemCompound found = itemGoList.Find (item => item.Index == selectedItemIndex);
        if (found != null) {
            found.SetSelected(false);
        }
        selectedItemIndex = -1;
        
        // Every live row goes back to the pool before the new subset is built.
        while (itemGoList.Count > 0) {
            _pool.CollectGameObjectToPool(itemGoList[0].gameObject);
            itemGoList.RemoveAt(0);
        }
        itemGoList.Clear();

        // The content height covers all matches, so the scroll range is right even though only
        // twenty rows exist.
        itemContent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _currentList.Count * item.GetComponent<RectTransform>().rect.height);
        
        for (Int32 i = 0; i < _currentList.Count; i++) {
            // Example: filtering down to entries 4 and 9 gives them positions 0 and 1, which later
            // place their rows at the top and one row height below it.
            _currentList[i] = (_currentList[i].Item1, i, _currentList[i].Item3, _currentList[i].Item4);
            // Rows are built only for the first twenty matches; the rest appear as the scrollbar
            // moves.
            if (itemGoList.Count < 20) {
                AddRatingItemToList(_currentList[i]);
            }
        }

        // A scrollbar value of 1 puts the content at its top; if the value changes, the scrollbar
        // handler runs as well.
        _scrollRect.verticalScrollbar.value = 1f;
        
        UpdateHeight();
    }
    
    private void UpdateHeight() {
        // The group always takes the full height read in Start, however many entries match.
        itemsGroup.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maxDropdownHeight);
    }
    
    private void OnItemSelected(DropDownItemCompound item) {
        DropDownItemCompound found = itemGoList.Find (listItem => listItem.Index == selectedItemIndex);
        if (found != null) {
            found.SetSelected(false);
        }
        
        // Index holds the _originalList position, so the stored value does not depend on the
        // current filter.
        selectedItemIndex = item.Index;
        
        found = itemGoList.Find (listItem => listItem.Index == selectedItemIndex);
        if (found != null) {
            found.SetSelected(true);
        }
        
        OnDropdownClose ();

        if (isInputMode) 
            inputField.SetTextWithoutNotify(_originalList[selectedItemIndex].Item3);
        else 
            label.text = _originalList[selectedItemIndex].Item3;

        OnManuallyValueChange?.Invoke(GetCurrentValue());
    }
    
    private void OnDropdownOpened() {
        itemsGroup.SetActive(true);
        arrow.GetComponent<RectTransform>().localScale = new Vector3(1, (itemsGroup.activeSelf ? -1 : 1), 1);

        UpdateHeight();
        
        blockerObject = new GameObject("Blocker");
        RectTransform blockerTransform = blockerObject.AddComponent<RectTransform>();
        // The blocker goes under the first Canvas found beneath this object's root, and the search
        // includes the root itself.
        blockerTransform.SetParent(gameObject.transform.root.gameObject.GetComponentInChildren<Canvas> ().gameObject.transform, false);
        blockerTransform.anchorMin = Vector3.zero;
        blockerTransform.anchorMax = Vector3.one;
        blockerTransform.sizeDelta = Vector2.zero;
        blockerObject.AddComponent<LayoutElement>().ignoreLayout = true;

        Canvas dropdownCanvas = blockerObject.AddComponent<Canvas>();
        dropdownCanvas.overrideSorting = true;
        // The items group must have its own Canvas; the blocker sorts one order below it so rows
        // still get clicks.
        Canvas parentCanvas = itemsGroup.GetComponent<Canvas>();
        dropdownCanvas.sortingLayerID = parentCanvas.sortingLayerID;
        dropdownCanvas.sortingOrder = parentCanvas.sortingOrder - 1;
        blockerObject.AddComponent<GraphicRaycaster>();

        Image image = blockerObject.AddComponent<Image>();
        image.color = Color.clear;
        Button button = blockerObject.AddComponent<Button>();
        button.onClick.AddListener(OnDropdownClose);
        
        if (_pool == null) {
            _pool = Convergence.Ask<IPool>();
        }
        if (!_pool.IsPrefabTypeRegistered(_poolDropDownItemId)) {
            _pool.RegisterPrefabType(_poolDropDownItemId, item);
        }
        // The content is sized again here because opening without typing uses _currentList as it
        // is.
        itemContent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _currentList.Count * item.GetComponent<RectTransform>().rect.height);

        _scrollRect.verticalScrollbar.value = 1f;
    }

    private void OnDropdownClose() {
        Destroy(blockerObject);
        itemsGroup.SetActive(false);
        arrow.GetComponent<RectTransform>().localScale = new Vector3(1, (itemsGroup.activeSelf ? -1 : 1), 1);

        if (selectedItemIndex == -1 && isInputMode)
            inputField.text = "";
        else if (isInputMode)
            inputField.SetTextWithoutNotify(_originalList[selectedItemIndex].Item3);
        
        // The prefab type is registered again by opening or by AddRatingItemToList before the next
        // row is taken; this uses the _pool fetched in Start.
        if (_pool.IsPrefabTypeRegistered(_poolDropDownItemId)) {
            _pool.UnregisterPrefabType(_poolDropDownItemId);
        }
    }

    private void OnScrollbarValueChanged(Single value) {
        // How far the content can move: the content height minus the viewport height.
        Single scroll = itemContent.GetComponent<RectTransform>().rect.height - _scrollRect.GetComponent<RectTransform>().rect.height;
        // Example: 100 rows of 30 give 3000, and with a 300 viewport scroll is 2700; a value of
        // 0.5 gives newY 1350, and a value of 1 gives 0, the top.
        Single newY = scroll * (1 - value);
        
        Vector3 newPos = itemContent.GetComponent<RectTransform>().localPosition;
        newPos.y = Math.Min(newY, itemContent.GetComponent<RectTransform>().rect.height - _scrollRect.GetComponent<RectTransform>().rect.height);
        itemContent.GetComponent<RectTransform>().localPosition = newPos;

        // Lists of twenty or fewer entries were all built by the filter, so only the position
        // changes.
        if (_currentList.Count <= 20) {
            return;
        }
        
        // Convert.ToInt32 rounds to the nearest integer, with ties going to even, rather than
        // truncating. In the example, 1350 / 30 gives start 45 and rows 45 to 64.
        Int32 startIndex = Math.Max(0, Convert.ToInt32(newY / item.GetComponent<RectTransform>().rect.height));
        // Near the end the window is pulled back to the last twenty: a value of 0 gives newY 2700
        // and start 90, which is clamped to 100 - 1 - 19 = 80.
        if (startIndex + 19 >= _currentList.Count) {
            startIndex = _currentList.Count - 1 - 19; 
        }

        UpdateItemsInItemsList(startIndex, startIndex + 19);
    }

    private void UpdateItemsInItemsList(Int32 startRange, Int32 endRange) {
        // Rows before the window are returned from the front, with their selected colors cleared
        // so a reused row starts plain.
        while (itemGoList.Count > 0 && itemGoList[0].ListIndex < startRange) {
            if (itemGoList[0].ListIndex == selectedItemIndex) {
                itemGoList[0].SetSelected(false);
            }
            _pool.CollectGameObjectToPool(itemGoList[0].gameObject);
            itemGoList.RemoveAt(0);
        }
            
        while (itemGoList.Count > 0 && itemGoList[itemGoList.Count - 1].ListIndex > endRange) {
            if (itemGoList[itemGoList.Count - 1].ListIndex == selectedItemIndex) {
                itemGoList[itemGoList.Count - 1].SetSelected(false);
            }
            _pool.CollectGameObjectToPool(itemGoList[itemGoList.Count - 1].gameObject);
            itemGoList.RemoveAt(itemGoList.Count - 1);
        }
        
        // When no live row falls inside the new range, the whole range is built in order.
        if (itemGoList.Count == 0) {
            for (Int32 insertIndex = startRange; insertIndex <= endRange; insertIndex++) {
                AddRatingItemToList(_currentList[insertIndex]);
            }
        }
        else {
            // Missing rows before the first live one are inserted at the front in descending
            // order, which keeps the list sorted.
            for (Int32 insertIndex = itemGoList[0].ListIndex - 1; insertIndex >= startRange; insertIndex--){
                AddRatingItemToList(_currentList[insertIndex], false);
            }
            
            for (Int32 insertIndex = itemGoList[itemGoList.Count - 1].ListIndex + 1; insertIndex <= endRange;insertIndex++) {                
                AddRatingItemToList(_currentList[insertIndex], true);
            }   
        }
    }

    private void AddRatingItemToList((Int32, Int32, String, object) pairData, Boolean toEnd = true) {
        if (_pool == null) {
            Run();
            _pool = Convergence.Ask<IPool>();
        }
        if (!_pool.IsPrefabTypeRegistered(_poolDropDownItemId)) {
            _pool.RegisterPrefabType(_poolDropDownItemId, item);
        }
        DropDownItemCompound newRow = _pool.TakeFromPool(_poolDropDownItemId, itemContent.transform).GetComponent<DropDownItemCompound>();
        // Rows are placed absolutely by their filtered position: ListIndex 5 with 30-unit rows
        // sits at y = -150.
        newRow.GetComponent<RectTransform>().localPosition = new Vector3(0, -(pairData.Item2 * item.GetComponent<RectTransform>().rect.height), 0);
        
        newRow.Index = pairData.Item1;
        newRow.ListIndex = pairData.Item2;
        newRow.Label = pairData.Item3;
        newRow.Data = pairData.Item4;
        
        // A pooled row may still hold an earlier handler; resetting it to null before subscribing
        // leaves exactly one.
        newRow.OnItemSelected = null;
        newRow.OnItemSelected += OnItemSelected;
        newRow.gameObject.SetActive(true);
        if (toEnd)
            itemGoList.Add(newRow);
        else 
            itemGoList.Insert(0, newRow);

        
        // A reused row shows as selected only when its original index matches the selection.
        if (pairData.Item1 == selectedItemIndex) {
            newRow.SetSelected(true);
        }
    }
    
    public String GetCurrentLabel() {
        if (selectedItemIndex != -1) {
            return _originalList[selectedItemIndex].Item3;
        }
        return "";
    }
    /// <summary>
    /// value is an index into _originalList; an out-of-range value throws when the label is read.
    /// No event is raised here.
    /// </summary>
    public void SetCurrentValue(Int32 value) {
        DropDownItemCompound found = itemGoList.Find (item => item.Index == selectedItemIndex);
        if (found != null) {
            found.SetSelected(false);
        }
        
        selectedItemIndex = value;

        found = itemGoList.Find (item => item.Index == selectedItemIndex);
        if (found != null) {
            found.SetSelected(true);
        }

        if (isInputMode) {
            inputField.SetTextWithoutNotify(_originalList[selectedItemIndex].Item3);
        }
        else {
            label.text = _originalList[selectedItemIndex].Item3;
        }
    }
    
    public Int32 GetCurrentValue() {
        if (selectedItemIndex == -1) 
            return -1;
        
        return selectedItemIndex;
    }
    
    public object GetCurrentData() {
        if (selectedItemIndex == -1) 
            return null;
        return _originalList[selectedItemIndex].Item4;
    }

    /// <summary>
    /// Counts the rows currently built, which the windowing keeps to about twenty, rather than the
    /// entries added.
    /// </summary>
    public Int32 GetItemsCount() {
        return itemGoList.Count;
    }
}
}
