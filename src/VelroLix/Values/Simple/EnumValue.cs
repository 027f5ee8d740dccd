/*
 * Abstract ValueBase whose type argument is constrained to enum types.
 */
using System;
using VelroLix;
using VelroLix.Values.Simple;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix.Values.Simple
{
    public abstract class EnumValue<T> : ValueBase<T> where T : Enum
    {
    }
}
