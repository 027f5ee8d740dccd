/*
 * Sets up the opened window for one mode and optional custom texts. Setup activates only the
 * mode-tagged objects that match and activates the matching tabs. It then writes the title and
 * description into fields whose own GameObject is active (activeSelf ignores parents).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance
{
  internal class ColosseumEtcInstance : AbstractUiConfig
  {
    [SerializeField]
    private List<ColosseumEtcModeImplementation> modeDependentThings;
    [SerializeField]
    private List<ColosseumEtcInstance.ModeToTabHelper> modeToTab;
    [SerializeField]
    private List<TextMeshProUGUI> titleFields;
    [SerializeField]
    private List<TextMeshProUGUI> descriptionFields;
    [SerializeField]
    private List<GameObject> hideWhileCustomDescriptionIsPresent;

    internal void Setup(ColosseumEtcMode mode, string customTitle, string customDescription)
    {
      foreach (ColosseumEtcModeImplementation thing in this.modeDependentThings)
        thing.gameObject.SetActive(thing.Mode == mode);
      // Every tab bound to the mode is activated. With no matching entry, no tab changes.
      foreach (ColosseumEtcInstance.ModeToTabHelper modeToTabHelper in this.modeToTab.Where<ColosseumEtcInstance.ModeToTabHelper>(helper => helper.mode == mode))
        modeToTabHelper.tab.Activate(true);
      if (customTitle != null)
      {
        foreach (TextMeshProUGUI titleField in this.titleFields.Where<TextMeshProUGUI>(titleField => titleField.gameObject.activeSelf))
          titleField.text = customTitle;
      }
      // A null description ends here, leaving the default description and the objects in
      // hideWhileCustomDescriptionIsPresent untouched.
      if (customDescription == null)
        return;
      foreach (TextMeshProUGUI descriptionField in this.descriptionFields.Where<TextMeshProUGUI>(descriptionField => descriptionField.gameObject.activeSelf))
        descriptionField.text = customDescription;
      this.hideWhileCustomDescriptionIsPresent.ForEach(element => element.SetActive(false));
    }

    /// <summary>
    /// Serializable so the mode-to-tab pairs can be edited as a list in the Inspector.
    /// </summary>
    [Serializable]
    private class ModeToTabHelper
    {
      [SerializeField]
      internal ColosseumEtcMode mode;
      [SerializeField]
      internal Tab tab;
    }
  }
}
