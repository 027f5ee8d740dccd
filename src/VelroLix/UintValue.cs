/*
 * Editor-creatable asset holding an unsigned int via ValueBase.
 */
namespace VelroLix
{
	using VelroLix;
    using UnityEngine;

    [CreateAssetMenu(fileName = "UintValue", menuName = "ElteDex/Values/Simple/UintValue")]
    public class UintValue : ValueBase<uint>
    {
    }
}
