/*
 * Holds a host URL set during Awake and a ready flag that ReadyUp raises once, notifying OnReady
 * subscribers.
 */
using com.rensavik.Unity.Converged;

namespace Prividex.Code.Modules.MainModule
{
    internal class MainPathsProvider : ConvergedMonoBehaviour
    {
        public event System.Action OnReady;
        public bool IsReady { get; private set; }

        private string mainHostUrl;

        protected override void Awake()
        {
            base.Awake();
            mainHostUrl = "http://tm2.gameserver.example/";
        }

        public void ReadyUp()
        {
            // Setting the flag before invoking lets handlers that read IsReady see true.
            IsReady = true;
            OnReady?.Invoke();
        }

    }
}
