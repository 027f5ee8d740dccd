/*
 * ScriptableObject asset holding one CellSurfaceType flag mask, marked EnumFlags so several
 * surface types can be set together.
 */
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "CellSurfaceTypeValue", menuName = "TMagic/Values/Simple/Enums/CellSurfaceTypeValue", order = 0)]
    public class CellSurfaceTypeValue : EditorBuildSimulatedScriptableObject
    {
        [EnumFlags] public CellSurfaceType Value;
    }
}
