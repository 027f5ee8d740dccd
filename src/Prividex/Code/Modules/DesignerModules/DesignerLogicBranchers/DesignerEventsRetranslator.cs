/*
 * Invoke relays a call to every listener of the inspector-configured onEvent.
 */
using UnityEngine;
using UnityEngine.Events;


namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
	internal class DesignerEventsRetranslator : MonoBehaviour
	{
		[SerializeField] private UnityEvent onEvent;

		public void Invoke()
		{
			onEvent?.Invoke();
		}
	}
}
