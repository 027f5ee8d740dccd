/*
 * Supplies the default error handler for wrapped listeners, which logs the description, message
 * and stack trace through TMLogger, and a no-op action.
 */
using System;

namespace VelroLix.FlashRewrittenClassStructure.utils
{
    public static class ListenerWrapErrorStrategy
    {
        /// <summary>
        /// по умолчанию залогируем в лог
        /// </summary>
        public static Action<string, Exception> strategy
        {
            // Each read builds a new delegate, so this property is never null.
            get { return (wrapDescription, er) => TMLogger.instance.error("wrap error cathed: \n" + wrapDescription + "\n" + er.Message + "\n" + er.StackTrace); }
        }

        public static Action nullFunction
        {
            get { return () => { }; }
        }
    }
}
