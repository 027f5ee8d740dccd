/*
 * Editor-creatable asset holding a Vector2Int via ValueBase storage.
 */
namespace VelroLix
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "Vector2IntValue", menuName = "ElteDex/Values/Simple/Vector2IntValue")]
    public class Vector2IntValue : ValueBase<Vector2Int>
    {
        
    }
}
