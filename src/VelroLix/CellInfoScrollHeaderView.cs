/*
 * Fills the cell popup's header with localized "ally" and "enemy" labels and party counts. The
 * first count goes to the allies or rivals counter, depending on groups[0]. Outside a battle, only
 * that side stays visible, moved to its anchor origin.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Scripts.Extensions;

namespace VelroLix
{
	public class CellInfoScrollHeaderView : MonoBehaviour
	{
		[SerializeField]
		private RectTransform _allies;
		[SerializeField]
		private RectTransform _opponents;
		[SerializeField]
		private TextMeshProUGUI _alliesText;
		[SerializeField]
		private TextMeshProUGUI _rivalsText;
		[SerializeField]
		private TextMeshProUGUI _alliesNumberText;
		[SerializeField]
		private TextMeshProUGUI _rivalsNumberText;
		[SerializeField]
		private Image _swords;
		/// <summary>
		/// Used only to look up the two localized header labels.
		/// </summary>
		[SerializeField]
		private ConvergenceConnectorValue _convergence;

		/// <summary>
		/// Assumes groups and partiesCounts have at least one entry, and partiesCounts two entries
		/// when isBattle is true.
		/// </summary>
		public void Initialize(bool isBattle, bool[] groups, int[] partiesCounts)
		{
            _alliesText.text = _convergence.GetLocalizedString("LocationClient.GameGridCellDetailsFormHeader_ally");
			_rivalsText.text = _convergence.GetLocalizedString("LocationClient.GameGridCellDetailsFormHeader_enemy");
			(groups[0] ? _alliesNumberText : _rivalsNumberText).text = $"({partiesCounts[0]})";
			// Only battles use a second count and keep both sides shown.
			if (isBattle)
				_rivalsNumberText.text = $"({partiesCounts[1]})";
			else
			{
				(!groups[0] ? _allies : _opponents).gameObject.SetActive(false);
                (groups[0] ? _allies : _opponents).anchoredPosition = new Vector2();
                // The swords image appears only when two sides face each other.
                _swords.enabled = false;
            }
		}
	}
}
