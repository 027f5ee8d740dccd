/*
 * One row of a dropdown: it shows a label, carries an arbitrary Data object and two indexes set by
 * the owning list, and reports a button click through OnItemSelected. SetSelected switches text
 * and background colors, while hovering only tints the text of unselected rows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace ZenbeRix.Common.Scripts.DropDown
{
public class DropDownItemCompound : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public Int32 Index { get; set; }
    /// <summary>
    /// Per-instance-in-list index, starts with 0.
    /// </summary>
    public Int32 ListIndex { get; set; }
    /// <summary>
    /// A plain delegate field rather than an event, so an owner can reset it to null before reusing
    /// a pooled row.
    /// </summary>
    public System.Action<DropDownItemCompound> OnItemSelected;
    public String Label {
        get {
            return label.text;
        }

        set {
            label.text = value;
        }
    }
    [SerializeField]
    private TextMeshProUGUI label;
    [SerializeField]
    private Color32 selectedTextColor;
    [SerializeField]
    private Color32 unSelectedTextColor;
    [SerializeField] private Color32 selectedBgColor;
    [SerializeField]
    private Color32 unselectedBgColor;

    public object Data;

    private Boolean isSelected = false;

    public void Start() {
        GetComponent<Button> ().onClick.RemoveAllListeners ();
        // Replaces any runtime listeners with one that hands this row to the current
        // OnItemSelected subscriber.
        GetComponent<Button> ().onClick.AddListener (() => {
            if (OnItemSelected != null) 
                OnItemSelected (this);
        });
    }

    public void SetSelected(Boolean value) {
        isSelected = value;
        if (isSelected) {
            GetComponent<Image>().color = selectedBgColor;
            // Tint transitions are off while the row is selected so the button does not recolor
            // the selected background; unselecting turns them back on.
            GetComponent<Button>().transition = Selectable.Transition.None;
            label.color = selectedTextColor;
        } else {
            GetComponent<Image>().color = unselectedBgColor;
            GetComponent<Button>().transition = Selectable.Transition.ColorTint;
            label.color = unSelectedTextColor;
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (!isSelected) {
            label.color = selectedTextColor;
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (!isSelected) {
            label.color = unSelectedTextColor;
        }
    }
}
}
