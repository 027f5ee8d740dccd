/*
 * Supplies the frame's page addresses. The forum and info portal come straight from serialized
 * fields. The map and bug reporter are built by appending a page name to the main host URL, which
 * Awake resolves, so those two getters need Awake to have run first.
 */
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.Frame;

namespace Prividex.Code.Modules.UI.Frame
{
	public class FramePathsProvider : com.rensavik.Unity.Converged.ConvergedMonoBehaviour, IFramePathsProvider
	{
		private IMainHostNameProvider mainPathsProvider;

		// The forum and the info portal are hosts of their own, settings of the scene object.
		[UnityEngine.SerializeField]
		private string forumsUrl = "http://forum.game-portal.example/";

		[UnityEngine.SerializeField]
		private string infoPortalUrl = "http://info.game-portal.example/news/allnews/";

		protected override void Awake()
		{
			base.Awake();
			mainPathsProvider = Convergence.Ask<IMainHostNameProvider>();
		}

		public string GetPathToForums()
		{
			return forumsUrl;
		}

		public string GetPathToMap()
		{
			// Plain concatenation adds no separator, so the host URL must already end in a slash
			// for the page name to land under it.
			return mainPathsProvider.GetMainHostUrl() + "map.php";
		}

		public string GetPathToBugReporter()
		{
			return mainPathsProvider.GetMainHostUrl() + "bug_report.php";
		}

		public string GetPathToInfoPortal()
		{
			return infoPortalUrl;
		}
	}
}
