/*
 * When the application quits outside the editor and outside WebGL, it sends a GET request to the
 * main host's logout.php, but only if the host-name provider reports itself ready.
 */
using UnityEngine;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine.Networking;

namespace Prividex.Code.Common {
    internal class QuitController : MonoBehaviour {
	    private IMainHostNameProvider hostnameProvider;
	    void OnApplicationQuit () {
		    if (!Application.isEditor && Application.platform != RuntimePlatform.WebGLPlayer) {
			    hostnameProvider = MainConvergence.Ask<IMainHostNameProvider>();
			    if (hostnameProvider.IsReady) {
				    string url = hostnameProvider.GetMainHostUrl() + "logout.php";

					// The request is started but never awaited, and its result is not read.
					UnityWebRequest www = UnityWebRequest.Get(url);
					www.SendWebRequest();
			    }
		    }
	    }
	}
}
