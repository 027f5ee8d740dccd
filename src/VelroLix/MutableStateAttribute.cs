/*
 * A marker for fields and properties. StateImmutabilityTest's snapshot skips any member that
 * carries it.
 */
using System;
using UnityEngine.Assertions;

namespace VelroLix
{

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class MutableStateAttribute : Attribute
    {
    }
}
