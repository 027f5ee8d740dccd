/*
 * Asset type storing a System DateTime through ValueBase, under menu path
 * ElteDex/Values/Simple/DateTimeValue.
 */
using System;
using VelroLix;
using VelroLix.Values.Simple;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "DateTimeValue", menuName = AllScriptableObjectsValues.ValuesPrefix + "DateTimeValue", order = 0)]
    public class DateTimeValue : ValueBase<DateTime>
    {
    }
}
