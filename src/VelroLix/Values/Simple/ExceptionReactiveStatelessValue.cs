/*
 * Asset type for a stateless reactive Exception value, under menu ElteDex/Values/Reactive
 * Stateless/ExceptionReactiveStatelessValue.
 */
using System;
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "ExceptionReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "ExceptionReactiveStatelessValue", order = 0)]
    public class ExceptionReactiveStatelessValue : ReactiveStatelessValueBase<Exception>
    {
        
    }
}
