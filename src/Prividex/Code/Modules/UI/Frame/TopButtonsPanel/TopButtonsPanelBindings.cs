/*
 * Holds the inspector references for the top button strip and exposes them read-only to
 * TopButtonsPanelController. That controller does all the logic: it toggles the root elements by
 * game state, picks a mail button look, shows the unread count and bonus marker, and attaches
 * handlers to the six buttons.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Frame.TopButtonsPanel
{
	public class TopButtonsPanelBindings : MonoBehaviour
	{
		/// <summary>
		/// All of these are activated or deactivated together whenever game-state visibility
		/// changes.
		/// </summary>
		[SerializeField]
		private List<GameObject> buttonsPanelRootElements;

		/// <summary>
		/// The controller keeps this and the unread look mutually exclusive: the unread one is
		/// active exactly when the unread count is above zero.
		/// </summary>
		[SerializeField]
		private GameObject mailButtonReadState;

		[SerializeField]
		private GameObject mailButtonUnreadState;

		/// <summary>
		/// Shown only alongside the unread look, so the count text is visible only when there is
		/// unread mail.
		/// </summary>
		[SerializeField]
		private GameObject unreadCountRoot;

		[SerializeField]
		private GameObject haveBonusIndicator;

		[SerializeField]
		private TextMeshProUGUI unreadCountField;

		[SerializeField]
		private Button shopButton;

		[SerializeField]
		private Button auctionButton;

		[SerializeField]
		private Button smithyButton;

		[SerializeField]
		private Button bugButton;

		[SerializeField]
		private Button playerInfoButton;

		[SerializeField]
		private Button slotsAndDailyBonusesButton;

		internal List<GameObject> ButtonsPanelRootElements
		{
			get
			{
				return buttonsPanelRootElements;
			}
		}

		internal GameObject MailButtonReadState
		{
			get
			{
				return mailButtonReadState;
			}
		}
		
		internal GameObject MailButtonUnreadState
		{
			get
			{
				return mailButtonUnreadState;
			}
		}
		
		internal GameObject UnreadCountRoot
		{
			get
			{
				return unreadCountRoot;
			}
		}

		internal GameObject HaveBonusIndicator
		{
			get
			{
				return haveBonusIndicator;
			}
		}

		internal TextMeshProUGUI UnreadCountField
		{
			get
			{
				return unreadCountField;
			}
		}

		internal Button ShopButton
		{
			get
			{
				return shopButton;
			}
		}

		internal Button AuctionButton
		{
			get
			{
				return auctionButton;
			}
		}

		internal Button SmithyButton
		{
			get
			{
				return smithyButton;
			}
		}

		internal Button BugButton
		{
			get 
			{
				return bugButton;
			}
		}

		internal Button PlayerInfoButton
		{
			get
			{
				return playerInfoButton;
			}
		}

		internal Button SlotsAndDailyBonusesButton
		{
			get
			{
				return slotsAndDailyBonusesButton;
			}
		}
	}
}
