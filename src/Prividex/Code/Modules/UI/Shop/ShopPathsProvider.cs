/*
 * Registers itself with the convergence for its lifetime. It builds the pay-items request URL by
 * appending a fixed path and query to the main host URL, using the host provider fetched in Start.
 */
using UnityEngine;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Abstractions;

namespace Prividex.Code.Modules.UI.Shop
{
	internal class ShopPathsProvider : MonoBehaviour
	{
		[SerializeField]
		private AbstractConvergence convergence;

		private IMainHostNameProvider mainPathsProvider;

		private void Awake()
        {
			convergence.Register(this);
        }

		private void OnDestroy()
		{
			convergence.Unregister(this);
		}


        private void Start()
		{
            mainPathsProvider = convergence.Ask<IMainHostNameProvider>();
		}

		/// <summary>
		/// Works only after Start has run; before that mainPathsProvider is still null.
		/// </summary>
		internal string GetPathToPayItems()
		{
			return this.mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=payitems";
		}
	}
}
