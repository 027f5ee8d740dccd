/*
 * Runs each registered callback once per frame from Unity's Update, in registration order; the
 * list is created in Awake, so registering needs Awake to have run.
 */
using com.rensavik.Unity.Converged;

namespace com.rensavik.Unity.MyUpdate {
    internal partial class MyUpdateRegistry : ConvergedMonoBehaviour {

		protected override void Awake() {
			base.Awake();
            registeredUpdateFunctions = new System.Collections.Generic.List<System.Action>();
		}

        public void RegisterUpdateFunction(System.Action updateFunction)
        {
            registeredUpdateFunctions.Add(updateFunction);
        }

        public void UnregisterUpdateFunction(System.Action updateFunction)
        {
            // Remove drops only the first matching delegate, so a callback registered twice keeps
            // running once per frame.
            registeredUpdateFunctions.Remove(updateFunction);
        }

		private void Update() {
            // Registering or unregistering from inside a callback changes the list while it is
            // being enumerated, which makes the enumerator throw.
            foreach(System.Action updateFunction in registeredUpdateFunctions) {
                updateFunction();
            }
		}
	}
}
