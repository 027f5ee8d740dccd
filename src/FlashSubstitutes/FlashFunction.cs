using System;
using System.Linq;

namespace FlashSubstitutes
{
    /// <summary>
    /// The program's substitute for Flash's Function: a delegate called with a list of arguments (those it does not
    /// take are dropped, those missing are its parameters' defaults, as Flash calls a function).
    /// </summary>
    public class FlashFunction
    {
        private readonly Delegate _delegate;

        public FlashFunction(Delegate @delegate)
        {
            _delegate = @delegate;
        }

        public static implicit operator FlashFunction(Delegate @delegate) => new FlashFunction(@delegate);

        public object Invoke(params object[] args)
        {
            var parameters = _delegate.Method.GetParameters();
            args = args ?? new object[0];
            var values = parameters.Select((p, i) => i < args.Length ? args[i] : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
            return _delegate.DynamicInvoke(values);
        }

        /// <summary>Flash's apply: the arguments as an array, an Arguments object or a FlashArray (thisArg is the delegate's own).</summary>
        public object Apply(object thisArg, object args) => Invoke(args is FlashArguments arguments ? arguments.Args : args is FlashArray array ? array.ToArray() : args as object[]);
    }
}
