/*
 * Hosts the clans window, which combines the clan info panel and the clan roster and orders the
 * top tabs. ShowClanInfo passes the same clan id to both. After localization it hides the title
 * root and starts a coroutine that enables the tabs layout, moves the tabs into list order and
 * rebuilds the layout. A frame later the coroutine disables the layout again and activates the
 * info tab. WorkaroundTabs reruns that coroutine, but only once localization is done.
 */
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Clans
{
  internal class ClansInstance : MonoBehaviour,
                                 ILocalizationDoneResponder
  {
    [SerializeField] private MyHorizontalOrVerticalLayoutGroup topTabsLayout;
    [SerializeField] private List<Tab> tabsInOrder;
    [SerializeField] private Tab clanInfoTab;
    [SerializeField] private GameObject clanTitleRoot;
    [SerializeField] private ClanInfoContent clanInfo;
    [SerializeField] private ClanRosterSubContent clanRoster;

    private bool isLocalizationDone;

    internal void ShowClanInfo(string clanId)
    {
      clanInfo.ShowClanInfo(clanId);
      clanRoster.ShowClanRoster(clanId);
    }

    /// <summary>
    /// Stops an earlier run of the coroutine so two runs never toggle the layout at the same time.
    /// </summary>
    internal void WorkaroundTabs()
    {
      if (isLocalizationDone)
      {
        StopAllCoroutines();
        StartCoroutine(WorkaroundActivateClanInfoTab());
      }
    }

    public void OnLocalizationDone()
    {
      isLocalizationDone = true;
      clanTitleRoot.SetActive(false);
      StartCoroutine(WorkaroundActivateClanInfoTab());
    }

    private IEnumerator WorkaroundActivateClanInfoTab()
    {
      topTabsLayout.enabled = true;
      // Moving each tab to last sibling in list order leaves them ordered as in tabsInOrder.
      tabsInOrder.ForEach(tab => tab.transform.SetAsLastSibling());
      LayoutRebuilder.ForceRebuildLayoutImmediate(topTabsLayout.GetComponent<RectTransform>());
      // Waits one frame after the forced rebuild before turning the layout group off, so the
      // computed positions stay as they are.
      yield return null;
      topTabsLayout.enabled = false;
      clanInfoTab.Activate(true);
    }
  }
}
