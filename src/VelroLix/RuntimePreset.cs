using UnityEngine;

namespace VelroLix
{
    /// <summary>
    /// Empty ScriptableObject type with no members and no asset menu entry.
    /// </summary>
    public class RuntimePreset : ScriptableObject
    {
    }
}
