/*
 * Editor-creatable asset holding a Vector2 via ValueBase storage.
 */
namespace VelroLix
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "Vector2Value", menuName = "ElteDex/Values/Simple/Vector2Value")]
    public class Vector2Value : ValueBase<Vector2>
    {
        
	}
}
