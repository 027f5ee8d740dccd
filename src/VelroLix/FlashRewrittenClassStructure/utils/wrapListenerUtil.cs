/*
 * Wraps an event listener so that an exception it throws goes to the error strategy along with a
 * description, instead of leaving the wrapper. Unless passThruDictionary is set, wrappers are
 * cached per source listener in ListenerWrapsDictionary, so wrapping the same listener again
 * returns the same wrapper object.
 */
using FlashSubstitutes.flash.events;
using System;
using System.Reflection;

namespace VelroLix.FlashRewrittenClassStructure.utils
{
    public static class wrapListenerUtil
    {
        /// <summary>
        /// Pairs a reflected method with the object it would be invoked on.
        /// </summary>
        public class InvocationDuo
        {
            public MethodInfo Method;

            public object Target;

            public InvocationDuo(MethodInfo method, object target)
            {
                Method = method;
                Target = target;
            }
        }

        public static FlashEventDispatcher.Listener wrapListener(string description, FlashEventDispatcher.Listener sourceFunc, bool passThruDictionary = false)
        {
            // With passThruDictionary set, the cache is neither read nor written, so each call
            // builds a fresh wrapper.
            FlashEventDispatcher.Listener wrap = passThruDictionary ? null : ListenerWrapsDictionary<FlashEventDispatcher.Listener, FlashEventDispatcher.Listener>.Take(sourceFunc);

            if (wrap == null) {
                FlashEventDispatcher.Listener newWrap = e => {
                    if (ListenerWrapErrorStrategy.strategy != null) {
                        try {
                            // Because the call goes through MethodInfo.Invoke, an exception thrown
                            // by the listener arrives wrapped in TargetInvocationException. The
                            // strategy receives that outer exception's message and stack trace.
                            sourceFunc.Method.Invoke(sourceFunc.Target, new object[] { e });
                        }
                        catch (Exception er) {
                            ListenerWrapErrorStrategy.strategy(description, er);
                        }
                    }
                    else {
                        sourceFunc.Method.Invoke(sourceFunc.Target, new object[] { e });//пропускаем полный крэш
                    }
                };

                if (!passThruDictionary) {
                    ListenerWrapsDictionary<FlashEventDispatcher.Listener, FlashEventDispatcher.Listener>.Put(sourceFunc, newWrap);
                }

                wrap = newWrap;
            }

            return wrap;
        }
    }
}
