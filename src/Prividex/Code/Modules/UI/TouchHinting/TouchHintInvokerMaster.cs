/*
 * In touch mode, registers MyUpdate with the shared update registry at start; otherwise the
 * component removes itself. Close hides the tracked invoker's hint and forgets that invoker.
 */
using Prividex.Code.Common;
using Prividex.Code.Modules.UI.TouchHinting.Abstractions;
using UnityEngine;
using com.rensavik.Unity.MyUpdate.Abstractions;
using com.rensavik.Unity.Converged;

namespace Prividex.Code.Modules.UI.TouchHinting
{
    public partial class TouchHintInvokerMaster : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Null until an invoker is assigned and again after Close.
        /// </summary>
        private ITouchHintInvokerSlave activeInvoker;
        void Start()
        {
            if (ApplicationConfig.IsTouchMode)
            {
                var updateRegistry = Convergence.Ask<IMyUpdateRegistry>();
                updateRegistry.RegisterUpdateFunction(MyUpdate);
            }
            else
            {
                // Destroys only this component, not its GameObject.
                GameObject.Destroy(this);
            }
        }

        void Close()
        {
            if (activeInvoker != null)
            {
                activeInvoker.HideTouchHint();
                // Clearing the field makes a repeated Close call do nothing.
                activeInvoker = null;
            }
        }

    }
}
