/*
 * Asset type storing an Action through ValueBase, created from menu path
 * ElteDex/Values/Simple/ActionValue.
 */
using System;
using VelroLix;
using VelroLix.Values.Simple;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "ActionValue", menuName = AllScriptableObjectsValues.ValuesPrefix + "ActionValue", order = 0)]
    public class ActionValue : ValueBase<Action>
    {
    }
}
