/*
 * Builds a dropdown from a hidden template row. AddItem clones the template under the content
 * object and keeps each clone in a list whose order defines the integer value. The list opens from
 * the arrow, the label button or by selecting the input field; it then shows the items group and
 * puts a transparent full-screen blocker just under it, so a click elsewhere closes it. In input
 * mode, typing filters rows by case-insensitive substring and drops the selection. Choosing a row
 * closes the list, marks the row selected and raises OnManuallyValueChange with its index. Start
 * must run before the list is opened, since it wires the handlers and records the maximum list
 * height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ZenbeRix.Common.Scripts.DropDown
{
public class DropDownCompound : MonoBehaviour {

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

    /// <summary>
    /// Filled on first use by ParentCanvas; it stays null, and the search repeats, when no ancestor
    /// has a Canvas.
    /// </summary>
    private Canvas _parentCanvas = null;
        
    private DropDownItemCompound selectedItem = null;
    private List<GameObject> itemGoList = new List<GameObject>();
    /// <summary>
    /// The items group's authored height, read in Start; UpdateHeight never makes the list taller
    /// than this.
    /// </summary>
    private float maxDropdownHeight;
    
    /// <summary>
    /// Exists only while the list is open; OnDropdownClose destroys it.
    /// </summary>
    private GameObject blocker = null;


    /// <summary>
    /// Receives the selected row's position in itemGoList, or -1 when typing cleared the selection.
    /// </summary>
    public event Action<Int32> OnManuallyValueChange;
    
    private Canvas ParentCanvas {
        get {
            if (_parentCanvas == null) {
                Transform p = transform;
                // Stops at the first transform that has a Canvas, or at the root when none does,
                // in which case the result is null.
                while (p.GetComponent<Canvas> () == null && p.parent != null)
                    p = p.parent;
                
                _parentCanvas = p.GetComponent<Canvas> ();
            }

            return _parentCanvas;
        }
    }
    
    public void Start() {
        inputField.gameObject.SetActive(isInputMode);
        label.gameObject.SetActive(!isInputMode);
        
        // Runtime listeners are cleared first so that calling Start again does not register the
        // handler twice.
        arrow.onClick.RemoveAllListeners();
        arrow.onClick.AddListener(OnArrowClick);

        if (isInputMode) {            
            inputField.onSelect.RemoveAllListeners();
            inputField.onSelect.AddListener(OnInputFieldClick);
            
            inputField.onValueChanged.RemoveAllListeners();
            inputField.onValueChanged.AddListener(OnInputFieldValueChanged);
        } else {
            // In label mode the label must carry a Button, and clicking it behaves like the arrow.
            label.GetComponent<Button>().onClick.RemoveAllListeners();
            label.GetComponent<Button>().onClick.AddListener(OnArrowClick);
        }

        maxDropdownHeight = itemsGroup.GetComponent<RectTransform>().rect.height;
        // The template stays inactive so it never shows as a row itself; AddItem activates each
        // clone.
        item.SetActive(false);
    }

    public void AddItem(String label, object data = null) {
        GameObject item = GameObject.Instantiate(this.item, itemContent.transform);
        item.GetComponent<DropDownItemCompound>().Label = label;
        item.GetComponent<DropDownItemCompound>().Data = data;
        item.GetComponent<DropDownItemCompound>().OnItemSelected += OnItemSelected;
        item.SetActive(true);
        itemGoList.Add(item);
                
        // In label mode the first added row becomes selected unless isEmptyByDefault; later
        // additions keep that choice because selectedItem is no longer null.
        if (!isInputMode && selectedItem == null && !isEmptyByDefault) {
            selectedItem = itemGoList[0].GetComponent<DropDownItemCompound> ();
            selectedItem.SetSelected(true);
            this.label.text = selectedItem.Label;
        }
    }

    public void ClearItems() {
        if (selectedItem != null) {
            selectedItem.SetSelected(false);
            selectedItem = null;
        }

        if (isEmptyByDefault) 
            label.text = "";
        
        // Destroy takes effect at the end of the frame, while the list is emptied at once so
        // indexes restart at 0 for the next AddItem.
        itemGoList.ForEach (GameObject.Destroy);
        itemGoList.Clear ();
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
        if (!itemsGroup.activeSelf) 
            OnDropdownOpened ();
    }

    private void OnInputFieldValueChanged(String value) {
        foreach (GameObject i in itemGoList) {
            // An empty filter matches every row because IndexOf with an empty string returns 0.
            i.SetActive(i.GetComponent<DropDownItemCompound>().Label.ToLower().IndexOf(value.ToLower()) >= 0);
        }

        if (selectedItem != null) {
            selectedItem.SetSelected(false);
            selectedItem = null;
            // This only fires when a selection existed, so repeated typing reports -1 just once.
            OnManuallyValueChange?.Invoke(-1);
        }
        
        UpdateHeight();
    }
    
    private void UpdateHeight() {
        int count = 0;
        foreach (GameObject go in itemGoList)
            if (go.activeSelf)
                count++;
        
        // The height of at least one row is kept so the group does not collapse when nothing
        // matches.
        if (count == 0) 
            count = 1;

        // Example: 3 visible rows of 40 give 120, which is kept; 10 rows give 400, which is cut to
        // a maxDropdownHeight of 300.
        float goHeight = count * this.item.GetComponent<RectTransform>().rect.height;
        itemsGroup.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
            RectTransform.Axis.Vertical, 
            (goHeight < maxDropdownHeight ? goHeight : maxDropdownHeight)
        );
    }
    
    private void OnItemSelected(DropDownItemCompound item) {
        OnDropdownClose ();

        // Clearing the text shows every row again. In input mode, when the text actually changes,
        // this runs the filter handler, which may report -1 before the new index is reported
        // below.
        inputField.text = "";
        if (selectedItem != null) 
            selectedItem.SetSelected(false);
            
        selectedItem = item;
        selectedItem.SetSelected(true);
        
        if (isInputMode) 
            inputField.SetTextWithoutNotify(selectedItem.Label);
        else 
            label.text = selectedItem.Label;

        OnManuallyValueChange?.Invoke(GetCurrentValue());
    }
    
    private void OnDropdownOpened() {
        itemsGroup.SetActive(true);
        // The arrow is flipped vertically while the list is open.
        arrow.GetComponent<RectTransform>().localScale = new Vector3(1, (itemsGroup.activeSelf ? -1 : 1), 1);
        
        UpdateHeight();
        
        blocker = new GameObject("Blocker");
        RectTransform blockerTransform = blocker.AddComponent<RectTransform>();
        blockerTransform.SetParent(ParentCanvas.transform, false);
        blockerTransform.anchorMin = Vector3.zero;
        blockerTransform.anchorMax = Vector3.one;
        blockerTransform.sizeDelta = Vector2.zero;
        blocker.AddComponent<LayoutElement>().ignoreLayout = true;

        Canvas dropdownCanvas = blocker.AddComponent<Canvas>();
        dropdownCanvas.overrideSorting = true;
        // The items group must have its own Canvas. The blocker sorts one order below it, so rows
        // still get clicks while everything else hits the blocker.
        Canvas parentCanvas = itemsGroup.GetComponent<Canvas>();
        dropdownCanvas.sortingLayerID = parentCanvas.sortingLayerID;
        dropdownCanvas.sortingOrder = parentCanvas.sortingOrder - 1;
        blocker.AddComponent<GraphicRaycaster>();

        Image image = blocker.AddComponent<Image>();
        image.color = Color.clear;
        Button button = blocker.AddComponent<Button>();
        button.onClick.AddListener(OnDropdownClose);
    }

    private void OnDropdownClose() {
        Destroy(blocker);
        itemsGroup.SetActive(false);
        arrow.GetComponent<RectTransform>().localScale = new Vector3(1, (itemsGroup.activeSelf ? -1 : 1), 1);

        // Closing in input mode without a choice wipes any typed filter text.
        if (selectedItem == null && isInputMode)
            inputField.text = "";
    }

    /// <summary>
    /// Returns Label of the selected Item.
    /// </summary>
    /// <returns>String Label of the selected Item.</returns>
    public String GetCurrentLabel() {
        if (selectedItem != null) {
            return selectedItem.Label;
        }
        return "";
    }

    public void SetCurrentValue(Int32 value) {
        if (selectedItem != null) {
            selectedItem.SetSelected(false);
        }
        // value must be a valid index into itemGoList, or the indexer throws; no event is raised
        // here.
        selectedItem = itemGoList[value].GetComponent<DropDownItemCompound>();
        selectedItem.SetSelected(true);
        if (isInputMode) {
            inputField.SetTextWithoutNotify(selectedItem.Label);
        }
        else {
            label.text = selectedItem.Label;
        }
    }

    public Int32 GetCurrentValue() {
        if (selectedItem == null) 
            return -1;
        
        // Position in itemGoList, which follows the order of AddItem calls since the last
        // ClearItems.
        return itemGoList.IndexOf (selectedItem.gameObject);
    }
    
    public object GetCurrentData() {
        if (selectedItem == null) 
            return null;
        return selectedItem.Data;
    }

    public Int32 GetItemsCount() {
        return itemGoList.Count;
    }
}
}
