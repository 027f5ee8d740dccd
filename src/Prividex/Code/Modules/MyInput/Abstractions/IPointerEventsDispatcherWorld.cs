/*
 * Exposes four get-only, parameterless UnityEvent properties for pointer down, up, click-or-tap
 * and long press.
 */
using UnityEngine.Events;

namespace Prividex.Code.Modules.MyInput.Abstractions {
    public interface IPointerEventsDispatcherWorld {

        public UnityEvent OnDown { get; }
        public UnityEvent OnUp { get; }
        public UnityEvent OnClickOrTap { get; }
        public UnityEvent OnLongPress { get; }

    }
}
