/*
 * MonoBehaviour with no members, which adds no behavior where attached.
 */
using UnityEngine;

namespace VelroLix
{
	public class ScreenToLocationService : MonoBehaviour
	{
	}
}
