/*
 * Do fires the inspector-configured onEvent, so other UnityEvents can chain into it.
 */
using UnityEngine;
using UnityEngine.Events;


namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
	internal class DesignerDo : MonoBehaviour
	{
		[SerializeField] private UnityEvent onEvent;

		public void Do()
		{
			onEvent?.Invoke();
		}
	}
}
