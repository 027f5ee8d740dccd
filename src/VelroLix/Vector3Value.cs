/*
 * Editor-creatable asset holding a Vector3 via ValueBase storage.
 */
namespace VelroLix
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "Vector3Value", menuName = "ElteDex/Values/Simple/Vector3Value")]
    public class Vector3Value : ValueBase<Vector3>
    {
        
    }
}
