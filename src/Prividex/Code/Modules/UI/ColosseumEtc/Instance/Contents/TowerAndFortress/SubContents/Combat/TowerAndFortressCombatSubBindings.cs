/*
 * Holds the Inspector-assigned widgets of the combat panel: team counts, finish times, the row
 * prefab, two team containers with their content rects, and a refresh button. Bonus and Bank are
 * exposed as money views that are looked up on first read and cached.
 */
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress.SubContents;
using TMPro;
#pragma warning disable 0649
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress.SubContents.Combat
{
	internal class TowerAndFortressCombatSubBindings : MonoBehaviour
	{
		[SerializeField]
		private GameObject bonus;
		[SerializeField]
		private GameObject bank;

		[SerializeField]
		internal TextMeshProUGUI DwarfsCount;
		[SerializeField]
		internal TextMeshProUGUI HumansCount;
		[SerializeField]
		internal TextMeshProUGUI TimeOfFinish;
		[SerializeField]
		internal TextMeshProUGUI TimeTillFinish;

		/// <summary>
		/// One copy is instantiated per user row under DwarfsContainer or HumansContainer.
		/// </summary>
		[SerializeField]
		internal TowerAndFortressCombatParticipant ParticipantPrefab;
		[SerializeField]
		internal GameObject DwarfsContainer;
		[SerializeField]
		internal GameObject HumansContainer;
		[SerializeField]
		internal RectTransform DwarfsContentRectTransform;
		[SerializeField]
		internal RectTransform HumansContentRectTransform;

		[SerializeField]
		internal Button RefreshButton;

		private IGeneralMoneyView bonusMoneyView;
		private IGeneralMoneyView bankMoneyView;

		/// <summary>
		/// A null result is not cached, so a missing component is searched for again on every read.
		/// </summary>
		internal IGeneralMoneyView Bonus => this.bonusMoneyView ?? (this.bonusMoneyView = this.bonus.GetComponent<IGeneralMoneyView>());
		internal IGeneralMoneyView Bank => this.bankMoneyView ?? (this.bankMoneyView = this.bank.GetComponent<IGeneralMoneyView>());
	}
}
