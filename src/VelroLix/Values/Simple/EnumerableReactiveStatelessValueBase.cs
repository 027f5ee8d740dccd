/*
 * Abstract stateless reactive value whose payload is an IEnumerable of T.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelroLix.Values.Simple
{
    public abstract class EnumerableReactiveStatelessValueBase<T> : ReactiveStatelessValueBase<IEnumerable<T>>
    {
        
    }
}
