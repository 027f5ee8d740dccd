/*
 * Combines two actions into one new action: InvokeAfter runs target then initial, InvokeBefore
 * runs initial then target, and a null action is skipped.
 */
using System;

namespace VelroLix
{
    public static class DelegateExtensions
    {
        public static Action InvokeAfter(this Action initial, Action target) => new Action( () =>
        {
            target?.Invoke();
            initial?.Invoke();
        });
        
        public static Action InvokeBefore(this Action initial, Action target) => new Action( () =>
        {
            initial?.Invoke();
            target?.Invoke();
        });
    }
}
