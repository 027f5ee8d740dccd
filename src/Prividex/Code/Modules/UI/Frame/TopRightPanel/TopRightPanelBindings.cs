/*
 * Holds the inspector references for the top-right panel, exposed read-only to TopRightPanelView.
 * These are the panel root, the exit button with the spacer that replaces it when hidden, and the
 * all-sounds toggle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Frame.TopRightPanel
{
	internal class TopRightPanelBindings : MonoBehaviour
	{

		[SerializeField]
		private GameObject panelRoot;

		[SerializeField]
		private Button exitButton;

		[SerializeField]
		private GameObject exitButtonAbsenceSpacer;

		[SerializeField]
		private Toggle allSoundsCheckbox;

		internal GameObject PanelRoot
		{
			get
			{
				return panelRoot;
			}
		}

		internal Button ExitButton
		{
			get
			{
				return exitButton;
			}
		}

		internal GameObject ExitButtonAbsenceSpacer
		{
			get
			{
				return exitButtonAbsenceSpacer;
			}
		}

		internal Toggle AllSoundsCheckbox
		{
			get
			{
				return allSoundsCheckbox;
			}
		}
	}
}
