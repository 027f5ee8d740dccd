using System;

namespace VelroLix
{
    /// <summary>A callback kept until it is invoked once or dismissed; assigning replaces the one kept.</summary>
    public class AtomicAction
    {
        private Action _action;

        public void Assign(Action action) => _action = action;

        public void Invoke()
        {
            var action = _action;
            _action = null;
            action?.Invoke();
        }

        public void Dismiss() => _action = null;
    }
}
