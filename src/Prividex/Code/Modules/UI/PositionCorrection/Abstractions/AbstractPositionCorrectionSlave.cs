/*
 * Abstract Unity UI component whose subclasses must provide a parameterless position-update event.
 */
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.UI.PositionCorrection.Abstractions
{
    public abstract class AbstractPositionCorrectionSlave : UIBehaviour
    {
        public abstract event System.Action OnPositionUpdate;
    }
}
