/*
 * Abstract ValueBase whose stored value is an IEnumerable of T, so subclasses fix only the element
 * type.
 */
using System.Collections;
using System.Collections.Generic;
using VelroLix;
using VelroLix.Values.Simple;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix.Values.Simple
{
    public abstract class EnumarableValueBase<T> : ValueBase<IEnumerable<T>>
    {
    }
}
