/*
 * Editor-creatable asset holding an int, read via Value, set via Publish.
 */
namespace VelroLix
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "IntValue", menuName = "ElteDex/Values/Simple/IntValue")]
    public class IntValue : ValueBase<int>
    {
    }
}
