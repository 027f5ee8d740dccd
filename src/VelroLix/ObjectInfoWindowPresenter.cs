/*
 * Shows the string from `_data` as the caption when the window starts, and closes it through the
 * UI manager it asks for from the convergence connector.
 */
using Prividex.Code.Common.Interfaces.UI;
using TMPro;
using UnityEngine;
using Prividex.Code.Modules.UI.Management.Abstractions;

namespace VelroLix
{
	public class ObjectInfoWindowPresenter : MonoBehaviour
	{
		[SerializeField] private StringValue _data;
		[SerializeField] private TextMeshProUGUI _caption;
		[SerializeField] private ConvergenceConnectorValue _convergence;

		private void Start()
		{
			_caption.text = _data.Value;
		}

		public void Close()
		{
			// The manager is looked up on each close, not cached.
			IUiManager uiManager = _convergence.Value.Ask<IUiManager>();

			uiManager.CloseUiInstance(gameObject);
		}
	}
}
