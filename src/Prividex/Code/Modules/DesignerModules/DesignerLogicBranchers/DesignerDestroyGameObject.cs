/*
 * Destroys the target GameObject when Perform is called, and also automatically once in Awake or
 * Start, depending on performMode. OnManualInvokeOnly waits for a manual Perform call.
 */
using UnityEngine;


namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
	internal class DesignerDestroyGameObject : MonoBehaviour
	{
		private enum PerformModes
		{
			OnManualInvokeOnly,
			OnAwakeAndManual,
			OnStartAndManual
		}

		[SerializeField] private PerformModes performMode;
		[SerializeField] private GameObject target;

		void Start()
		{
			if (performMode == PerformModes.OnStartAndManual)
			{
				Perform();
			}
		}

		private void Awake()
		{
			if (performMode == PerformModes.OnAwakeAndManual)
			{
				Perform();
			}
		}

		public void Perform()
		{
			Destroy(target);
		}
	}
}
