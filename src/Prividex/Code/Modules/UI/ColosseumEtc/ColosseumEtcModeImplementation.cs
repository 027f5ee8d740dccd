/*
 * Tags a UI object with the mode in which ColosseumEtcInstance keeps it active.
 */
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ColosseumEtc
{
  internal class ColosseumEtcModeImplementation : MonoBehaviour
  {
    [SerializeField]
    private ColosseumEtcMode mode;

    internal ColosseumEtcMode Mode { get => this.mode; }
  }
}
