/*
 * Shows promo icons built from a deserialized PromoIconsRoot, reusing item views from a local
 * pool. Start creates the pool, sizes the panel to fit between the top and bottom notch insets,
 * re-sizes it whenever the top-right scaler reports done, and hides the view. UpdateModel uses the
 * pool, so it must run after Start. It binds each item to a pooled view, parents the view
 * according to the item's Visible value, and wires the item's requests to OnAskForReload and
 * BlockLoop.
 */
using System;
using System.Collections.Generic;
using ZenbeRix.Common.Universal;
using UnityEngine;

namespace ZenbeRix.PromoIcons.Scripts {
  public partial class PromoIconsWindowController : MonoBehaviour {
    [SerializeField]
    private PromoIconsWindowBindings _bindings;

    private List<PromoItem> _actualModels;
    private LocalPool<PromoIconsItemController> _pool;
    public event Action OnAskForReload;

    private void Start() {
      _pool = new LocalPool<PromoIconsItemController>(_bindings.ItemPrototype, _bindings.MainContent);
      UpdateTransform();
      // Runs again after the scaler finishes, so the notch height reflects the scaler's new scale.
      _bindings.TopRightScaler.OnDone += UpdateTransform;
      SetActive(false);
    }

    /// <summary>
    /// Example: a top-right rect height of 100 at scale 0.5 gives a notch of 50. With a parent
    /// height of 1000 and a panel x scale of 2, height = (1000 - 100) / 2 = 450. The -50 top offset
    /// moves the panel below the notch, and the doubled notch reserves the same space at the
    /// bottom.
    /// </summary>
    private void UpdateTransform() {
      float topNotchHeight = _bindings.TopRightRectTransform.rect.height * _bindings.TopRightScaler.transform.localScale.y;
      float height = (_bindings.ParentRectTransform.rect.height - (2 * topNotchHeight)) / _bindings.RectTransform.localScale.x;
      _bindings.RectTransform.offsetMax = new Vector2(_bindings.RectTransform.offsetMax.x, -topNotchHeight);
      _bindings.RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

    public void SetActive(bool value) {
      _bindings.ViewTransform.gameObject.SetActive(value);
    }

    public void UpdateModel(PromoIconsRoot data) {
      // Expects data.Items and its List to be non-null.
      _actualModels = data.Items.List;
      var showingCount = _actualModels.Count;
      // BusyList is indexed up to showingCount - 1 right after this, so the pool must provide that
      // many busy entries.
      _pool.SetShowingAmount(showingCount);
      var commonCount = 0;
      for (var i = 0; i < showingCount; i++) {
        _pool.BusyList[i].SetModel(_actualModels[i]);
        // Only the exact string "ontop" goes to the main content; null, empty or any other value
        // goes to the common row and is counted.
        if (_actualModels[i].Visible == "ontop") {
          _pool.BusyList[i].transform.SetParent(_bindings.MainContent);
        } else {
          _pool.BusyList[i].transform.SetParent(_bindings.CommonRow.Content);
          commonCount++;
        }
        // Assignment copies the event's current delegate, so subscribers added later are not seen
        // by this item.
        _pool.BusyList[i].OnAskToUpdate = OnAskForReload;
        _pool.BusyList[i].OnAskToBlock = BlockLoop;
        _pool.BusyList[i].gameObject.SetActive(true);
      }
      // The common row is hidden when no item lands in it.
      _bindings.CommonRow.gameObject.SetActive(commonCount > 0);
      _bindings.CommonRow.UpdateView(commonCount);
    }
  }
}
