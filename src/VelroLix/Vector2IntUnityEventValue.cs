/*
 * Editor-creatable asset holding a Vector2IntUnityEvent that other code can read and invoke.
 */
namespace VelroLix
{
	using UnityEngine;

	[CreateAssetMenu(fileName = "Vector2IntUnityEventValue", menuName = "ElteDex/Values/Simple/UnityEvents/Vector2IntUnityEventValue")]
	public class Vector2IntUnityEventValue : ValueBase<Vector2IntUnityEvent>
	{
    }
}
