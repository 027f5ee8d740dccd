/*
 * Holds the two cooldown-panel labels whose Inspector texts serve as templates for the cooldown
 * content.
 */
using TMPro;
#pragma warning disable 0649
using UnityEngine;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress.SubContents.CoolDown
{
	internal class TowerAndFortressCoolDownSubBindings : MonoBehaviour
	{
		[SerializeField]
		internal TextMeshProUGUI StartTime;
		[SerializeField]
		internal TextMeshProUGUI RemainingTime;
	}
}
