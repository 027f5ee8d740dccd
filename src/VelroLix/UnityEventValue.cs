/*
 * Editor-creatable asset holding a UnityEvent that other code can read and invoke.
 */
namespace VelroLix
{
    using UnityEngine;
	using UnityEngine.Events;

    [CreateAssetMenu(fileName = "UnityEventValue", menuName = "ElteDex/Values/Simple/UnityEventValue")]
    public class UnityEventValue : ValueBase<UnityEvent>
    {
        
    }
}
