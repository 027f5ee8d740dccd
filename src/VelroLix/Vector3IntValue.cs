/*
 * Editor-creatable asset holding a Vector3Int via ValueBase storage.
 */
namespace VelroLix
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "Vector3IntValue", menuName = "ElteDex/Values/Simple/Vector3IntValue")]
    public class Vector3IntValue : ValueBase<Vector3Int>
    {
        
    }
}
