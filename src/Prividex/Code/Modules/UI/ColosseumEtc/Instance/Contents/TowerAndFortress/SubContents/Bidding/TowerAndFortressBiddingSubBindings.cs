/*
 * Holds the Inspector-assigned widgets of the bidding panel: team counts, start time, timer, a
 * coin stepper, three buttons and five money displays. The money displays are stored as plain
 * GameObjects and exposed as IGeneralMoneyView properties that look the component up on first read
 * and cache it, so callers never call GetComponent themselves. Nothing here reacts to input; it
 * only hands references to the code that fills the panel.
 */
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress.SubContents;
using TMPro;
#pragma warning disable 0649
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress.SubContents.Bidding
{
	internal class TowerAndFortressBiddingSubBindings : MonoBehaviour
	{
		[SerializeField]
		internal GameObject ParticipatingIndicator;
		[SerializeField]
		internal GameObject NotParticipatingIndicator;
		
		[SerializeField]
		internal TextMeshProUGUI DwarfsCount;
		[SerializeField]
		internal TextMeshProUGUI HumansCount;
		[SerializeField]
		internal TextMeshProUGUI StartTime;
		[SerializeField]
		internal TextMeshProUGUI Timer;
		/// <summary>
		/// These five objects stay private; outside code reaches them only through the matching
		/// view properties at the end of the class.
		/// </summary>
		[SerializeField]
		private GameObject bonus;
		[SerializeField]
		private GameObject bank;
		[SerializeField]
		private GameObject minimumBid;
		[SerializeField]
		private GameObject yourBid;
		[SerializeField]
		private GameObject maximumBid;

		[SerializeField]
		internal GameObject maximumBidRoot;
		[SerializeField]
		internal GameObject maximumBidButtonRoot;
		
		[SerializeField]
		internal CoinsMultiStepper CoinsMultiStepper;

		[SerializeField]
		internal Button MakeBidButton;
		[SerializeField]
		internal Button RefreshButton;
		[SerializeField]
		internal Button MakeMaximumBidButton;

		private IGeneralMoneyView bonusMoneyView;
		private IGeneralMoneyView bankMoneyView;
		private IGeneralMoneyView minimumBidMoneyView;
		private IGeneralMoneyView yourBidMoneyView;
		private IGeneralMoneyView maximumBidMoneyView;
		private IGeneralMoneyView purseMoneyView;

		/// <summary>
		/// The first read calls GetComponent on the bound object and stores the result in the
		/// backing field, and later reads return the stored view. If the object has no such
		/// component, the field stays null and the lookup repeats on each read.
		/// </summary>
		internal IGeneralMoneyView Bonus => this.bonusMoneyView ?? (this.bonusMoneyView = this.bonus.GetComponent<IGeneralMoneyView>());
		internal IGeneralMoneyView Bank => this.bankMoneyView ?? (this.bankMoneyView = this.bank.GetComponent<IGeneralMoneyView>());
		internal IGeneralMoneyView MinimumBid => this.minimumBidMoneyView ?? (this.minimumBidMoneyView = this.minimumBid.GetComponent<IGeneralMoneyView>());
		internal IGeneralMoneyView YourBid => this.yourBidMoneyView ?? (this.yourBidMoneyView = this.yourBid.GetComponent<IGeneralMoneyView>());
		internal IGeneralMoneyView MaximumBid => this.maximumBidMoneyView ?? (this.maximumBidMoneyView = this.maximumBid.GetComponent<IGeneralMoneyView>());
	}
}
