/*
 * Holds back application quit on standalone builds so a logout request can reach the main host
 * first. Awake registers the quit handler. The handler refuses the first quit and starts a
 * coroutine that sends the request behind the global preloader, while a five-second timer quits
 * anyway. Both coroutines share the two flags, which let the repeated quit through.
 */
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.MainConvergenceShortcut;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.QuitController
{
    internal class QuitController : MonoBehaviour
    {
        private IMainHostNameProvider hostnameProvider;

        private bool isQuitInProgress;
        private bool isQuitPermitted;
        private IGlobalPreloader blocker;

        void Awake()
        {
            Application.wantsToQuit += HandleQuitWants;
        }

        private bool HandleQuitWants()
        {
            // Set just before each Application.Quit call below, so the repeated quit passes
            // instead of starting a second logout.
            if (isQuitPermitted)
            {
                return true;
            }

            if (isQuitInProgress)
            {
                return false;
            }

            // The editor and WebGL quit at once, without the logout request.
            if (Application.isEditor || Application.platform == RuntimePlatform.WebGLPlayer)
            {
                return true;
            }

            hostnameProvider = MainConvergence.Ask<IMainHostNameProvider>();
            blocker = MainConvergence.Ask<IGlobalPreloader>();

            // If the host name is not ready or no preloader exists, quitting goes ahead without
            // logging out.
            if (!hostnameProvider.IsReady || blocker == null)
            {
                return true;
            }

            isQuitInProgress = true;
            StartCoroutine(StartToQuit());

            return false;
        }

        private IEnumerator StartToQuit()
        {
            // Runs alongside the request, so a stalled request still ends in Application.Quit
            // after five seconds.
            StartCoroutine(QuitAfterTimeout());

            string url = hostnameProvider.GetMainHostUrl() + "logout.php";

            var request = UnityWebRequest.Get(url);

            blocker.LoadBegin();

            yield return request.SendWebRequest();

            blocker.LoadEnd();

            isQuitPermitted = true;
            isQuitInProgress = false;

            Application.Quit();
        }

        private IEnumerator QuitAfterTimeout()
        {
            yield return new WaitForSeconds(5);

            isQuitPermitted = true;
            isQuitInProgress = false;

            Application.Quit();
        }
    }
}
