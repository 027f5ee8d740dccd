/*
 * Holds the Inspector-assigned references for a slots and bonuses panel: tabs and their labels,
 * jackpot texts, the button, spin, combo and bonus containers with their items, and the spin
 * image. Each one is exposed through a get-only property. Other code can read and change these
 * objects but can't swap the references, so rebinding means editing the scene or prefab. The class
 * has no logic of its own and keeps no state beyond these fields.
 */
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;

namespace ZenbeRix.SlotAndBonuses.Scripts
{
	public class SlotsAndBonusesBindings : MonoBehaviour
	{
		[SerializeField]
		private GameObject commonContainer;
		public GameObject CommonContainer => commonContainer;

		/// <summary>
		/// The tab group and the three tabs below are separate fields; adding a tab means adding
		/// another field and property pair.
		/// </summary>
		[SerializeField]
		private TabGroup tabs;
		public TabGroup Tabs => tabs;

		[SerializeField]
		private Tab slotTab;
		public Tab SlotTab => slotTab;

		[SerializeField]
		private Tab comboTab;
		public Tab ComboTab => comboTab;

		[SerializeField]
		private Tab dailyBonusTab;
		public Tab DailyBonusTab => dailyBonusTab;

		/// <summary>
		/// Each tab label is its own reference, apart from its Tab, so code can set label text
		/// without going through the tab.
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI slotTabLabel;
		public TextMeshProUGUI SlotTabLabel => slotTabLabel;

		[SerializeField]
		private TextMeshProUGUI comboTabLabel;
		public TextMeshProUGUI ComboTabLabel => comboTabLabel;

		[SerializeField]
		private TextMeshProUGUI dailyBonusTabLabel;
		public TextMeshProUGUI DailyBonusTabLabel => dailyBonusTabLabel;

		/// <summary>
		/// These texts are only exposed here; what fills them is decided by the code that reads the
		/// properties.
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI jackpotValue;
		public TextMeshProUGUI JackpotValue => jackpotValue;

		[SerializeField]
		private TextMeshProUGUI lastJackpotLabel;
		public TextMeshProUGUI LastJackpotLabel => lastJackpotLabel;

		[SerializeField]
		private TextMeshProUGUI lastJackpotValue;
		public TextMeshProUGUI LastJackpotValue => lastJackpotValue;

		[SerializeField]
		private TextMeshProUGUI lastJackpotWinnerLabel;
		public TextMeshProUGUI LastJackpotWinnerLabel => lastJackpotWinnerLabel;

		[SerializeField]
		private TextMeshProUGUI lastJackpotWinnerNick;
		public TextMeshProUGUI LastJackpotWinnerNick => lastJackpotWinnerNick;

		[SerializeField]
		private TextMeshProUGUI lastJackpotWinnerDate;
		public TextMeshProUGUI LastJackpotWinnerDate => lastJackpotWinnerDate;

		[SerializeField]
		private TextMeshProUGUI freeSpinsLabel;
		public TextMeshProUGUI FreeSpinsLabel => freeSpinsLabel;

		[SerializeField]
		private TextMeshProUGUI descriptionTextLabel;
		public TextMeshProUGUI DescriptionTextLabel => descriptionTextLabel;

		/// <summary>
		/// The whole last jackpot block is exposed as one object, so it can be toggled without
		/// touching its texts one by one.
		/// </summary>
		[SerializeField]
		private GameObject lastJackpotGroup;
		public GameObject LastJackpotGroup => lastJackpotGroup;

		/// <summary>
		/// Kept as a container and item pair, as combo and bonus are below.
		/// </summary>
		[SerializeField]
		private GameObject buttonsGroup;
		public GameObject ButtonsGroup => buttonsGroup;

		[SerializeField]
		private GameObject buttonItem;
		public GameObject ButtonItem => buttonItem;

		/// <summary>
		/// The three spin containers are single fields, not a list, so code has to name each one.
		/// </summary>
		[SerializeField]
		private GameObject spin1Content;
		public GameObject Spin1Content => spin1Content;

		[SerializeField]
		private GameObject spin2Content;
		public GameObject Spin2Content => spin2Content;

		[SerializeField]
		private GameObject spin3Content;
		public GameObject Spin3Content => spin3Content;

		[SerializeField]
		private GameObject comboContent;
		public GameObject ComboContent => comboContent;

		[SerializeField]
		private GameObject comboItem;
		public GameObject ComboItem => comboItem;

		/// <summary>
		/// The combo text sits apart from the combo content and item references.
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI comboDescriptionText;
		public TextMeshProUGUI ComboDescriptionText => comboDescriptionText;

		/// <summary>
		/// The bonus title and its two description texts are separate fields, so each can be set on
		/// its own.
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI bonusTitleText;
		public TextMeshProUGUI BonusTitleText => bonusTitleText;

		[SerializeField]
		private TextMeshProUGUI bonusDescription1Text;
		public TextMeshProUGUI BonusDescription1Text => bonusDescription1Text;

		[SerializeField]
		private TextMeshProUGUI bonusDescription2Text;
		public TextMeshProUGUI BonusDescription2Text => bonusDescription2Text;

		[SerializeField]
		private GameObject bonusContent;
		public GameObject BonusContent => bonusContent;

		[SerializeField]
		private GameObject bonusItem;
		public GameObject BonusItem => bonusItem;

		/// <summary>
		/// Like every field here, this stays null if left unassigned in the Inspector.
		/// </summary>
		[SerializeField]
		private GameObject spinImage;
		public GameObject SpinImage => spinImage;
	}
}
